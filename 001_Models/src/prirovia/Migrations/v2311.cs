using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace prirovia.Migrations
{
    /// <summary>
    /// 数据迁移
    /// </summary>
    [DbContext(typeof(Models.MyContext))]
    [Migration("20230623165422_v2311")]
    public partial class v2311 : Migration
    {
        /// <summary>
        /// Reverting this migration drops every table it created, so all data in them is lost;
        /// nothing here copies or keeps rows. The drops carry no foreign key handling, so the order
        /// only matters if a constraint links these tables.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each table name must match the name used when the table was created, or the drop
            // fails on MySQL.
            migrationBuilder.DropTable(
                name: "prirovia_account");

            migrationBuilder.DropTable(
                name: "prirovia_app");

            migrationBuilder.DropTable(
                name: "prirovia_appmenu");

            migrationBuilder.DropTable(
                name: "prirovia_authority");

            migrationBuilder.DropTable(
                name: "prirovia_enum");

            migrationBuilder.DropTable(
                name: "prirovia_flow_instance");

            migrationBuilder.DropTable(
                name: "prirovia_flow_scheme");

            migrationBuilder.DropTable(
                name: "prirovia_flow_transition");

            migrationBuilder.DropTable(
                name: "prirovia_label");

            migrationBuilder.DropTable(
                name: "prirovia_logs");

            migrationBuilder.DropTable(
                name: "prirovia_organ");

            migrationBuilder.DropTable(
                name: "prirovia_organrole");

            migrationBuilder.DropTable(
                name: "prirovia_permission");

            migrationBuilder.DropTable(
                name: "prirovia_roles");

            migrationBuilder.DropTable(
                name: "prirovia_setting");


        }
    }
}
