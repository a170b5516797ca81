/*
 * Creates the initial MySQL schema for the MyContext model. Up sets the database character set to
 * utf8mb4 and then creates fifteen tables, each with a single-column primary key and with no
 * foreign keys, indexes or column defaults. Down drops the same fifteen tables. Every table is
 * keyed by a varchar(50) column, usually id; prirovia_organ is keyed by key and keeps id as a
 * nullable column. Most tables have a required varchar(15) wkey, but the three prirovia_flow_
 * tables declare it as a nullable varchar(10). EF Core runs Up when the database is updated to
 * this migration and Down when it is reverted past it, and it records the migration id in its
 * history table.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace prirovia.Migrations
{
    /// <inheritdoc />
    /// <summary>
    /// 数据迁移
    /// </summary>
    [DbContext(typeof(Models.MyContext))]
    [Migration("20230623165422_v2311")]
    public partial class v2311 : Migration
    {
        /// <summary>
        /// 创建全部数据表
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Setting utf8mb4 at database level makes it the default for tables created later
            // without a charset of their own. Each table and string column below repeats the
            // annotation, so these tables do not rely on that default. utf8mb4 stores up to four
            // bytes per character, and MySQL varchar lengths count characters, so a varchar(50)
            // value may take up to 200 bytes.
            migrationBuilder.AlterDatabase()
                .Annotation("MySql:CharSet", "utf8mb4");

            // Of the nineteen string columns, only id, wkey and sid are required; the other
            // sixteen are nullable. config is longtext, so MySQL stores it apart from the row and
            // does not count it against the 65,535-byte row limit. state and create are non-null
            // int and bigint with no default, so every insert must supply them; an entity that
            // never sets them sends 0. create is a MySQL reserved word and must be quoted in
            // hand-written SQL.
            migrationBuilder.CreateTable(
                name: "prirovia_account",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(15)", maxLength: 15, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    sid = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    name = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    avatar = table.Column<string>(type: "varchar(150)", maxLength: 150, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    account = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    password = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    role = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    position = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    department = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    telphone = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    jobnumber = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wxopenid = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wxuserid = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    dinguserid = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    qrtoken = table.Column<string>(type: "varchar(150)", maxLength: 150, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    sessionkey = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    sessiontos = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    config = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    state = table.Column<int>(type: "int", nullable: false),
                    create = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is the only constraint on this table, so the database itself
                    // does not keep sid, account or wxopenid unique across rows.
                    table.PrimaryKey("PK_prirovia_account", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The app column is required here. The same column name is also required in
            // prirovia_authority and prirovia_enum, but nullable in prirovia_appmenu,
            // prirovia_label and prirovia_setting. No foreign key links any of them, so matching
            // values across these tables is left to the code that writes them. https and sort are
            // plain non-null ints with no range check, so any integer is stored.
            migrationBuilder.CreateTable(
                name: "prirovia_app",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(15)", maxLength: 15, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    app = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    name = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    host = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    https = table.Column<int>(type: "int", nullable: false),
                    sort = table.Column<int>(type: "int", nullable: false),
                    token = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // Because the key is id and not app, two rows may carry the same app value.
                    table.PrimaryKey("PK_prirovia_app", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // parent has the same varchar(50) width as id, but no foreign key ties it to another
            // row, so a parent value that names no existing menu is still stored. mobi_bgc is
            // capped at 10 characters, and platform and authority at 100. Depending on the
            // server's SQL mode, a longer value is either rejected with an error or truncated with
            // a warning.
            migrationBuilder.CreateTable(
                name: "prirovia_appmenu",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(15)", maxLength: 15, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    app = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    code = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    name = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    icon = table.Column<string>(type: "varchar(150)", maxLength: 150, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    link = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    mobi_bgc = table.Column<string>(type: "varchar(10)", maxLength: 10, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    mobi_link = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    appto = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    parent = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    platform = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    authority = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    sort = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Apart from the key, only wkey and sort are required, so a menu row can be
                    // inserted with every other column null.
                    table.PrimaryKey("PK_prirovia_appmenu", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Every column except description is required, so an insert must supply type, app,
            // code and name. name allows 50 characters here, whereas prirovia_account and
            // prirovia_app allow 30. type is an int here, while prirovia_flow_scheme stores its
            // type as a string.
            migrationBuilder.CreateTable(
                name: "prirovia_authority",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(15)", maxLength: 15, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    type = table.Column<int>(type: "int", nullable: false),
                    app = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    code = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    name = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    description = table.Column<string>(type: "varchar(300)", maxLength: 300, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // With id as the only key, the schema does not stop two rows from sharing the
                    // same app and code pair.
                    table.PrimaryKey("PK_prirovia_authority", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // key, label and app are required, while parent and description may be null. key is a
            // MySQL reserved word and needs quoting in raw SQL. sort, state and system are
            // non-null ints without defaults or checks, so whatever numbers the model writes are
            // accepted unchanged.
            migrationBuilder.CreateTable(
                name: "prirovia_enum",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(15)", maxLength: 15, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    app = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    key = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    label = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    parent = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    description = table.Column<string>(type: "varchar(300)", maxLength: 300, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    sort = table.Column<int>(type: "int", nullable: false),
                    state = table.Column<int>(type: "int", nullable: false),
                    system = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // As elsewhere, only id is unique; rows with the same app and key can coexist.
                    table.PrimaryKey("PK_prirovia_enum", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The widest columns are previous_uidlist and activity_uidlist at 1500 characters each
            // and workrecord_list at 2000. At four bytes per character, these three alone can
            // reach 6,000 + 6,000 + 8,000 = 20,000 bytes. The remaining varchar columns add about
            // 1,240 characters, or 4,960 bytes, for a total near 25,000. That stays under MySQL's
            // 65,535-byte row limit because scheme_content is longtext and is counted apart.
            // Widening any of these columns changes that sum. create and trigger are reserved
            // words.
            migrationBuilder.CreateTable(
                name: "prirovia_flow_instance",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(10)", maxLength: 10, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    scheme_id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    scheme_code = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    scheme_title = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    scheme_content = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    title = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    description = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    view_url = table.Column<string>(type: "varchar(250)", maxLength: 250, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    activity_id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    previous_id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    level = table.Column<int>(type: "int", nullable: false),
                    state = table.Column<int>(type: "int", nullable: false),
                    finish = table.Column<int>(type: "int", nullable: false),
                    create = table.Column<long>(type: "bigint", nullable: false),
                    trigger = table.Column<long>(type: "bigint", nullable: false),
                    create_uid = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    previous_uidlist = table.Column<string>(type: "varchar(1500)", maxLength: 1500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    activity_uidlist = table.Column<string>(type: "varchar(1500)", maxLength: 1500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    workrecord_id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    workrecord_list = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // Keyed by id alone, so scheme_id, activity_id and previous_id can hold any
                    // value, including ones that match no row.
                    table.PrimaryKey("PK_prirovia_flow_instance", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // type here is a varchar(10) string, unlike the int type columns in prirovia_authority
            // and prirovia_roles, so values written here are text, not numbers. create and update
            // are both non-null bigints without defaults, and update is also a MySQL reserved
            // word.
            migrationBuilder.CreateTable(
                name: "prirovia_flow_scheme",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(10)", maxLength: 10, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    code = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    type = table.Column<string>(type: "varchar(10)", maxLength: 10, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    title = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    content = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    create = table.Column<long>(type: "bigint", nullable: false),
                    update = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // code is not unique by schema, so several scheme rows may share one code.
                    table.PrimaryKey("PK_prirovia_flow_scheme", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // instance_id has the same width as prirovia_flow_instance.id, but no foreign key
            // joins them, so removing an instance row leaves its transitions in place. from_id and
            // to_id allow only 30 characters, which is narrower than the 50-character ids used
            // elsewhere. userid is varchar(30), while notice_userid is varchar(50). notice_type
            // and notice_time are required with no default, so each transition insert must set
            // them.
            migrationBuilder.CreateTable(
                name: "prirovia_flow_transition",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(10)", maxLength: 10, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    instance_id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    from_id = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    from_name = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    to_id = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    to_name = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    state = table.Column<int>(type: "int", nullable: false),
                    finish = table.Column<int>(type: "int", nullable: false),
                    create = table.Column<long>(type: "bigint", nullable: false),
                    userid = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    username = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    remarks = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    notice_type = table.Column<int>(type: "int", nullable: false),
                    notice_time = table.Column<long>(type: "bigint", nullable: false),
                    notice_msgid = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    notice_userid = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // Only id is unique; nothing prevents repeated transitions for the same
                    // instance_id, from_id and to_id.
                    table.PrimaryKey("PK_prirovia_flow_transition", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This table holds the same required key and label pair as prirovia_enum, but without
            // parent, sort, state or description, and app is optional here. Both key and label
            // allow at most 50 characters.
            migrationBuilder.CreateTable(
                name: "prirovia_label",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(15)", maxLength: 15, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    app = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    key = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    label = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // Because the key is id, several rows may share one app and key pair.
                    table.PrimaryKey("PK_prirovia_label", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Besides id and wkey, only create is required, so a row can be written with sid,
            // organ, model, method, key, comments and clientip all null. organ here is
            // varchar(50), whereas prirovia_organrole limits organ to 30 characters, so a value
            // longer than 30 fits here but not there.
            migrationBuilder.CreateTable(
                name: "prirovia_logs",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(15)", maxLength: 15, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    sid = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    organ = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    model = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    method = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    key = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    comments = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    clientip = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    create = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // Each log row needs its own id; no other column is unique.
                    table.PrimaryKey("PK_prirovia_logs", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // key, wkey and name are required. id is nullable and, since it is not the key, it is
            // not held unique, so a lookup by id may find no row or several. name allows 30
            // characters and fullname 100. parent is a plain value with no foreign key.
            migrationBuilder.CreateTable(
                name: "prirovia_organ",
                columns: table => new
                {
                    key = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(15)", maxLength: 15, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    name = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    fullname = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    type = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    parent = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    sort = table.Column<int>(type: "int", nullable: false),
                    state = table.Column<int>(type: "int", nullable: false),
                    create = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // This is the only table in the migration not keyed by id, so EF Core
                    // identifies and finds its rows by key.
                    table.PrimaryKey("PK_prirovia_organ", x => x.key);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // organ, sid and role are all required. sid is 100 characters wide here but 50 in
            // prirovia_account, prirovia_permission and prirovia_logs, so a long sid stored here
            // may not fit in those tables.
            migrationBuilder.CreateTable(
                name: "prirovia_organrole",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(15)", maxLength: 15, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    organ = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    sid = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    role = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    create = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // Because only id is unique, the same sid can be stored with the same organ
                    // and role more than once.
                    table.PrimaryKey("PK_prirovia_organrole", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // sid, code and organ are required. organ is varchar(50) here, compared with 30 in
            // prirovia_organrole. state is a non-null int with no default, so callers must always
            // provide it.
            migrationBuilder.CreateTable(
                name: "prirovia_permission",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(15)", maxLength: 15, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    sid = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    code = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    organ = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    state = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // No composite key on sid, code and organ exists, so duplicate grants are not
                    // refused by the database.
                    table.PrimaryKey("PK_prirovia_permission", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // permission is a required varchar(4000). In utf8mb4 it can take up to 16,000 bytes
            // plus two length bytes, which is still within MySQL's 65,535-byte row limit together
            // with the other columns. code allows 30 characters, matching
            // prirovia_flow_scheme.code but narrower than prirovia_authority.code at 50. An insert
            // must give a non-null permission value because none is defaulted.
            migrationBuilder.CreateTable(
                name: "prirovia_roles",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(15)", maxLength: 15, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    type = table.Column<int>(type: "int", nullable: false),
                    code = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    name = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    permission = table.Column<string>(type: "varchar(4000)", maxLength: 4000, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    create = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // Only id is unique, so role code values may repeat.
                    table.PrimaryKey("PK_prirovia_roles", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Apart from id and wkey every column is nullable, so a row can exist with no app, key
            // or value. key is 100 characters wide here, against 50 in prirovia_enum,
            // prirovia_label and prirovia_logs. value is longtext, so its size does not count
            // toward the row limit.
            migrationBuilder.CreateTable(
                name: "prirovia_setting",
                columns: table => new
                {
                    id = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    wkey = table.Column<string>(type: "varchar(15)", maxLength: 15, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    app = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    key = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    value = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    description = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // Because key is neither the primary key nor unique, several rows may share a
                    // key or omit it.
                    table.PrimaryKey("PK_prirovia_setting", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");
        }

        /// <summary>
        /// Reverses Up by dropping all fifteen tables and every row they hold. It does not undo the
        /// database-level utf8mb4 setting, so the database keeps that default after a revert.
        /// Because Up creates no foreign keys, none of these drops depends on another, and their
        /// order can change freely.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // All account rows, including their config longtext, are lost here, and nothing is
            // copied beforehand.
            migrationBuilder.DropTable(
                name: "prirovia_account");

            // No table references prirovia_app by foreign key, so this drop cannot be blocked by
            // dependent rows.
            migrationBuilder.DropTable(
                name: "prirovia_app");

            // Menu rows reference parents only by column value, so child rows need no removal
            // first.
            migrationBuilder.DropTable(
                name: "prirovia_appmenu");

            // Authority rows are not tied to prirovia_roles or prirovia_permission by any
            // constraint, so those tables are unaffected until their own drops.
            migrationBuilder.DropTable(
                name: "prirovia_authority");

            // Enum rows that reference others through parent are removed together with them, since
            // they live in one table.
            migrationBuilder.DropTable(
                name: "prirovia_enum");

            // Instances are dropped before their transitions, which is allowed only because no
            // foreign key links the two tables.
            migrationBuilder.DropTable(
                name: "prirovia_flow_instance");

            // Scheme content stored as longtext is removed with the table; instances keep their
            // own scheme_content copy column until their table is dropped.
            migrationBuilder.DropTable(
                name: "prirovia_flow_scheme");

            // Transition rows are removed regardless of instance_id, as no constraint depends on
            // them.
            migrationBuilder.DropTable(
                name: "prirovia_flow_transition");

            // Removing labels does not touch prirovia_enum, even though the two tables share the
            // key and label columns.
            migrationBuilder.DropTable(
                name: "prirovia_label");

            // All log rows are discarded with this drop, and no other table refers to them.
            migrationBuilder.DropTable(
                name: "prirovia_logs");

            // Organ rows are dropped while prirovia_organrole and prirovia_permission still hold
            // organ values, which the schema permits because no constraint links them.
            migrationBuilder.DropTable(
                name: "prirovia_organ");

            // Role assignments go next, with no ordering rule against prirovia_roles.
            migrationBuilder.DropTable(
                name: "prirovia_organrole");

            // Permission rows carry no foreign key, so they can be dropped at any point in this
            // sequence.
            migrationBuilder.DropTable(
                name: "prirovia_permission");

            // Role definitions, including their permission text, are removed here.
            migrationBuilder.DropTable(
                name: "prirovia_roles");

            // Settings are dropped last; the value longtext data goes with the table.
            migrationBuilder.DropTable(
                name: "prirovia_setting");


        }
    }
}
