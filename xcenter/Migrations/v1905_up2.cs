/*
 * Adds workflow storage to the schema. Up creates three tables, flow_instance, flow_scheme and
 * flow_transition, and Down drops the same three so the migration can be rolled back. The columns
 * here match the three Welnonex.Flow entities in the v1905_up2 target model above, which EF Core
 * compares against when the next migration is built, so a column changed in one place must be
 * changed in the other. None of the tables is linked to another by a foreign key: ids such as
 * scheme_id or instance_id are plain nullable strings.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace xcenter.Migrations
{
    public partial class v1905_up2 : Migration
    {
        /// <summary>
        /// Only the three flow tables are created here; the other entities in the target model,
        /// such as account or roles, are left as they are.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Among the string columns only id is non-nullable, while every int and long column is
            // non-nullable, so each row carries a value for level, state, finish, create and
            // trigger. scheme_content has no maxLength, so the provider maps it to its unbounded
            // text type.
            migrationBuilder.CreateTable(
                name: "flow_instance",
                columns: table => new
                {
                    id = table.Column<string>(maxLength: 50, nullable: false),
                    wkey = table.Column<string>(maxLength: 10, nullable: true),
                    module = table.Column<string>(maxLength: 30, nullable: true),
                    module_id = table.Column<string>(maxLength: 150, nullable: true),
                    module_url = table.Column<string>(maxLength: 150, nullable: true),
                    scheme_id = table.Column<string>(maxLength: 50, nullable: true),
                    scheme_title = table.Column<string>(maxLength: 50, nullable: true),
                    scheme_content = table.Column<string>(nullable: true),
                    code = table.Column<string>(maxLength: 30, nullable: true),
                    title = table.Column<string>(maxLength: 50, nullable: true),
                    description = table.Column<string>(maxLength: 500, nullable: true),
                    create_uid = table.Column<string>(maxLength: 50, nullable: true),
                    activity_id = table.Column<string>(maxLength: 50, nullable: true),
                    level = table.Column<int>(nullable: false),
                    state = table.Column<int>(nullable: false),
                    finish = table.Column<int>(nullable: false),
                    create = table.Column<long>(nullable: false),
                    trigger = table.Column<long>(nullable: false),
                    previous_id = table.Column<string>(maxLength: 50, nullable: true),
                    previous_uidlist = table.Column<string>(maxLength: 1500, nullable: true),
                    activity_uidlist = table.Column<string>(maxLength: 1500, nullable: true),
                    workrecord_id = table.Column<string>(maxLength: 50, nullable: true),
                    workrecord_list = table.Column<string>(maxLength: 2000, nullable: true)
                },
                constraints: table =>
                {
                    // The key name follows EF's PK_ plus table-name convention. No default or
                    // identity is declared for id, so each insert must bring its own value of at
                    // most 50 characters.
                    table.PrimaryKey("PK_flow_instance", x => x.id);
                });

            migrationBuilder.CreateTable(
                name: "flow_scheme",
                columns: table => new
                {
                    id = table.Column<string>(maxLength: 50, nullable: false),
                    type = table.Column<string>(maxLength: 10, nullable: true),
                    code = table.Column<string>(maxLength: 30, nullable: true),
                    wkey = table.Column<string>(maxLength: 10, nullable: true),
                    title = table.Column<string>(maxLength: 50, nullable: true),
                    content = table.Column<string>(nullable: true),
                    create = table.Column<long>(nullable: false),
                    update = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    // content is unbounded in the same way as scheme_content, and create and
                    // update are required long columns.
                    table.PrimaryKey("PK_flow_scheme", x => x.id);
                });

            migrationBuilder.CreateTable(
                name: "flow_transition",
                columns: table => new
                {
                    id = table.Column<string>(maxLength: 50, nullable: false),
                    wkey = table.Column<string>(maxLength: 10, nullable: true),
                    instance_id = table.Column<string>(maxLength: 50, nullable: true),
                    from_id = table.Column<string>(maxLength: 30, nullable: true),
                    to_id = table.Column<string>(maxLength: 30, nullable: true),
                    from_name = table.Column<string>(maxLength: 30, nullable: true),
                    to_name = table.Column<string>(maxLength: 30, nullable: true),
                    state = table.Column<int>(nullable: false),
                    finish = table.Column<int>(nullable: false),
                    create = table.Column<long>(nullable: false),
                    userid = table.Column<string>(maxLength: 30, nullable: true),
                    username = table.Column<string>(maxLength: 30, nullable: true),
                    remarks = table.Column<string>(nullable: true),
                    notice_type = table.Column<int>(nullable: false),
                    notice_time = table.Column<long>(nullable: false),
                    notice_msgid = table.Column<string>(maxLength: 50, nullable: true),
                    notice_userid = table.Column<string>(maxLength: 50, nullable: true)
                },
                constraints: table =>
                {
                    // instance_id has the same 50-character size as flow_instance.id, but no
                    // constraint ties them, so deleting an instance leaves its transition rows in
                    // place.
                    table.PrimaryKey("PK_flow_transition", x => x.id);
                });
        }

        /// <summary>
        /// Reverses Up by dropping all three tables together with any rows they hold.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Because no foreign keys join these tables, the order of the three drops does not
            // matter.
            migrationBuilder.DropTable(
                name: "flow_instance");

            migrationBuilder.DropTable(
                name: "flow_scheme");

            migrationBuilder.DropTable(
                name: "flow_transition");
        }
    }
}
