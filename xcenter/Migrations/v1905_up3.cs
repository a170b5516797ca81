/*
 * Changes the schema of the flow_instance table and records the whole model that results. Up
 * removes three columns, renames module to scheme_code so that its stored values carry over, and
 * adds an empty nullable view_url column. Down undoes these steps in reverse order, but the
 * removed columns come back without their old data. BuildTargetModel does not touch the database:
 * it describes every entity of MyContext as it stands once Up has run, and it serves as this
 * migration's target model.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Models;

namespace xcenter.Migrations
{
    /// <summary>
    /// The DbContext attribute binds this migration to MyContext, so it is applied only when that
    /// context is migrated. The Migration attribute supplies its identifier. Migrations are applied
    /// in the order of their identifiers, so this one runs after every migration whose identifier
    /// sorts earlier.
    /// </summary>
    [DbContext(typeof(MyContext))]
    [Migration("20200228074027_v1905_up3")]
    public class v1905_up3 : Migration
    {
        /// <summary>
        /// 升级方法
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping a column discards its value in every row. Nothing in Up copies code,
            // module_id or module_url anywhere before they are removed, so Down has nothing to
            // restore them from.
            migrationBuilder.DropColumn(
                name: "code",
                table: "flow_instance");

            migrationBuilder.DropColumn(
                name: "module_id",
                table: "flow_instance");

            migrationBuilder.DropColumn(
                name: "module_url",
                table: "flow_instance");

            // A rename keeps the column's existing values, type and length, so a row that held a
            // module value reads the same value as scheme_code afterwards. Doing this as a drop
            // and an add would leave the column empty in every row.
            migrationBuilder.RenameColumn(
                name: "module",
                table: "flow_instance",
                newName: "scheme_code");

            // The column has to be nullable because existing rows have no value for it, and a
            // non-nullable column would need a default. After Up, every existing row holds null in
            // view_url until something writes to it.
            migrationBuilder.AddColumn<string>(
                name: "view_url",
                table: "flow_instance",
                maxLength: 250,
                nullable: true);
        }

        /// <summary>
        /// 降级方法
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down takes Up's steps backwards, so view_url goes first. Any values written to it
            // since Up ran are lost.
            migrationBuilder.DropColumn(
                name: "view_url",
                table: "flow_instance");

            // Renaming back restores module with whatever scheme_code holds at that moment,
            // including values written after Up ran.
            migrationBuilder.RenameColumn(
                name: "scheme_code",
                table: "flow_instance",
                newName: "module");

            // The recreated columns come back nullable and empty. Their lengths (30, 150 and 150)
            // must match the model that came before this migration, or the downgraded database
            // no longer matches that model.
            migrationBuilder.AddColumn<string>(
                name: "code",
                table: "flow_instance",
                maxLength: 30,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "module_id",
                table: "flow_instance",
                maxLength: 150,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "module_url",
                table: "flow_instance",
                maxLength: 150,
                nullable: true);
        }

        /// <summary>
        /// 目标数据结构
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // These annotations belong to the target model and change nothing in the database.
            // Relational:MaxIdentifierLength of 64 is the longest table, column or constraint name
            // the relational layer may generate; a longer generated name is shortened to fit.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Entities are named by string rather than by CLR type, so this model stays usable
            // even if the classes are later renamed or changed. Each property maps to a column of
            // the same name. HasMaxLength sets a string column's length, IsRequired makes it NOT
            // NULL, and a string without IsRequired is nullable.
            modelBuilder.Entity("Models.Account", b =>
                {
                    // The key is a string of at most 50 characters marked as generated on add, so
                    // Entity Framework Core supplies a value when a new row is saved without one.
                    // Every entity in this model declares its id the same way.
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<string>("account").HasMaxLength(30);

                    b.Property<string>("avatar").HasMaxLength(150);

                    // long and int properties are non-nullable value types, so their columns are
                    // NOT NULL without IsRequired. A row saved without setting one stores 0.
                    b.Property<long>("create");

                    b.Property<string>("department").HasMaxLength(500);

                    b.Property<string>("dinguserid").HasMaxLength(50);

                    b.Property<string>("jobnumber").HasMaxLength(30);

                    b.Property<string>("name").HasMaxLength(30);

                    b.Property<string>("password").HasMaxLength(50);

                    b.Property<string>("position").HasMaxLength(30);

                    b.Property<string>("qrtoken").HasMaxLength(150);

                    b.Property<string>("role").HasMaxLength(50);

                    // sid and wkey are the only required strings of Account, so the database
                    // rejects an insert that leaves either of them null.
                    b.Property<string>("sid")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<int>("state");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.Property<string>("wxopenid").HasMaxLength(50);

                    b.Property<string>("wxuserid").HasMaxLength(50);

                    // HasKey declares a single-column primary key on id. No entity in this model
                    // declares a foreign key or relationship, so the database enforces no link
                    // between these tables.
                    b.HasKey("id");

                    // ToTable fixes the table name as written here, in lower case, instead of
                    // deriving it from the entity or property names.
                    b.ToTable("account");
                });

            modelBuilder.Entity("Models.App", b =>
                {
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<string>("app")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("host").HasMaxLength(50);

                    b.Property<int>("https");

                    b.Property<string>("name").HasMaxLength(30);

                    b.Property<int>("sort");

                    b.Property<string>("token").HasMaxLength(50);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("app");
                });

            modelBuilder.Entity("Models.AppMenu", b =>
                {
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<string>("app")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("appto").HasMaxLength(50);

                    b.Property<string>("authority").HasMaxLength(100);

                    // code and app are both required for a menu row, while parent and appto may be
                    // left null.
                    b.Property<string>("code")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("icon").HasMaxLength(150);

                    b.Property<string>("link").HasMaxLength(50);

                    b.Property<string>("name").HasMaxLength(30);

                    b.Property<string>("parent").HasMaxLength(50);

                    b.Property<int>("sort");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("appmenu");
                });

            modelBuilder.Entity("Models.Authority", b =>
                {
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<string>("app")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("code")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("description").HasMaxLength(300);

                    b.Property<string>("name")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<int>("type");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("authority");
                });

            // Models.Enum is mapped like any other entity and stored in the enum table. Its key
            // and label are both required and limited to 50 characters.
            modelBuilder.Entity("Models.Enum", b =>
                {
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<string>("app")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("description").HasMaxLength(300);

                    b.Property<string>("key")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("label")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("parent").HasMaxLength(50);

                    b.Property<int>("sort");

                    b.Property<int>("state");

                    b.Property<int>("system");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("enum");
                });

            modelBuilder.Entity("Models.Label", b =>
                {
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<string>("key")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("label")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("label");
                });

            modelBuilder.Entity("Models.Logs", b =>
                {
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<string>("clientip").HasMaxLength(50);

                    b.Property<string>("comments").HasMaxLength(500);

                    b.Property<string>("key").HasMaxLength(50);

                    b.Property<string>("method").HasMaxLength(50);

                    b.Property<string>("model").HasMaxLength(50);

                    b.Property<string>("organ").HasMaxLength(50);

                    b.Property<string>("sid").HasMaxLength(50);

                    // time is stored as a string of up to 50 characters, not as a number like the
                    // long create columns of other entities.
                    b.Property<string>("time").HasMaxLength(50);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("logs");
                });

            modelBuilder.Entity("Models.Organ", b =>
                {
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<long>("create");

                    b.Property<string>("fullname").HasMaxLength(100);

                    b.Property<string>("name")
                        .IsRequired()
                        .HasMaxLength(30);

                    b.Property<string>("parent").HasMaxLength(50);

                    b.Property<int>("sort");

                    b.Property<int>("state");

                    b.Property<string>("type").HasMaxLength(50);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("organ");
                });

            modelBuilder.Entity("Models.OrganRole", b =>
                {
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<long>("create");

                    // organ here allows 30 characters, while the organ column of Permission and
                    // the id of Organ allow 50. A 40-character value therefore fits those columns
                    // but not this one.
                    b.Property<string>("organ")
                        .IsRequired()
                        .HasMaxLength(30);

                    b.Property<string>("role")
                        .IsRequired()
                        .HasMaxLength(50);

                    // sid allows 100 characters here, twice the 50 allowed for sid in Account and
                    // Permission.
                    b.Property<string>("sid")
                        .IsRequired()
                        .HasMaxLength(100);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("organrole");
                });

            modelBuilder.Entity("Models.Permission", b =>
                {
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<string>("code")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("organ")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("sid")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<int>("state");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("permission");
                });

            modelBuilder.Entity("Models.Roles", b =>
                {
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<string>("code")
                        .IsRequired()
                        .HasMaxLength(30);

                    b.Property<long>("create");

                    b.Property<string>("name")
                        .IsRequired()
                        .HasMaxLength(50);

                    // permission is the widest bounded column in this model at 4000 characters. It
                    // is also required, so every Roles row must carry a value no longer than that.
                    b.Property<string>("permission")
                        .IsRequired()
                        .HasMaxLength(4000);

                    b.Property<int>("type");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("roles");
                });

            modelBuilder.Entity("Models.Setting", b =>
                {
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<string>("description").HasMaxLength(500);

                    b.Property<string>("key").HasMaxLength(100);

                    // key and value are both optional, so a Setting row can be saved with either
                    // left null; only id and wkey must be present.
                    b.Property<string>("value").HasMaxLength(512);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("setting");
                });

            // This entity lives in a different namespace from the rest, but it belongs to the same
            // context and is included in the same target model.
            modelBuilder.Entity("Welnonex.Flow.Models.FlowInstance", b =>
                {
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<string>("activity_id").HasMaxLength(50);

                    b.Property<string>("activity_uidlist").HasMaxLength(1500);

                    b.Property<long>("create");

                    b.Property<string>("create_uid").HasMaxLength(50);

                    b.Property<string>("description").HasMaxLength(500);

                    b.Property<int>("finish");

                    b.Property<int>("level");

                    b.Property<string>("previous_id").HasMaxLength(50);

                    b.Property<string>("previous_uidlist").HasMaxLength(1500);

                    // Up only renames this column, and a rename does not change a column's type.
                    // The 30-character limit here must therefore agree with the length module
                    // already had in the database, or the model and the table differ.
                    b.Property<string>("scheme_code").HasMaxLength(30);

                    // A string with no HasMaxLength, such as scheme_content, maps to the
                    // provider's unbounded text type, so no length check applies to it.
                    b.Property<string>("scheme_content");

                    b.Property<string>("scheme_id").HasMaxLength(50);

                    b.Property<string>("scheme_title").HasMaxLength(50);

                    b.Property<int>("state");

                    b.Property<string>("title").HasMaxLength(50);

                    b.Property<long>("trigger");

                    // The 250-character limit matches the AddColumn call in Up; the two must be
                    // changed together, or this model no longer describes the column Up adds.
                    b.Property<string>("view_url").HasMaxLength(250);

                    // In the three flow entities wkey is optional and limited to 10 characters,
                    // whereas every other entity requires it and allows 15. A 12-character wkey
                    // fits account but not flow_instance.
                    b.Property<string>("wkey").HasMaxLength(10);

                    b.Property<string>("workrecord_id").HasMaxLength(50);

                    // workrecord_list allows 2000 characters and the two uid lists allow 1500,
                    // much wider than the 50 of the single-id columns beside them.
                    b.Property<string>("workrecord_list").HasMaxLength(2000);

                    b.HasKey("id");

                    b.ToTable("flow_instance");
                });

            modelBuilder.Entity("Welnonex.Flow.Models.FlowScheme", b =>
                {
                    // code and title use the same limits, 30 and 50, as scheme_code and
                    // scheme_title in flow_instance, so a scheme's code or title fits those
                    // instance columns unchanged.
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<string>("code").HasMaxLength(30);

                    // content, like scheme_content in flow_instance, has no length limit.
                    b.Property<string>("content");

                    b.Property<long>("create");

                    b.Property<string>("title").HasMaxLength(50);

                    b.Property<string>("type").HasMaxLength(10);

                    b.Property<long>("update");

                    b.Property<string>("wkey").HasMaxLength(10);

                    b.HasKey("id");

                    b.ToTable("flow_scheme");
                });

            modelBuilder.Entity("Welnonex.Flow.Models.FlowTransition", b =>
                {
                    b.Property<string>("id").ValueGeneratedOnAdd().HasMaxLength(50);

                    b.Property<long>("create");

                    b.Property<int>("finish");

                    // from_id and to_id allow only 30 characters, fewer than the 50 used for
                    // instance_id and most other id columns in this model.
                    b.Property<string>("from_id").HasMaxLength(30);

                    b.Property<string>("from_name").HasMaxLength(30);

                    b.Property<string>("instance_id").HasMaxLength(50);

                    b.Property<string>("notice_msgid").HasMaxLength(50);

                    b.Property<long>("notice_time");

                    b.Property<int>("notice_type");

                    b.Property<string>("notice_userid").HasMaxLength(50);

                    // remarks is the only unbounded string of FlowTransition.
                    b.Property<string>("remarks");

                    b.Property<int>("state");

                    b.Property<string>("to_id").HasMaxLength(30);

                    b.Property<string>("to_name").HasMaxLength(30);

                    b.Property<string>("userid").HasMaxLength(30);

                    b.Property<string>("username").HasMaxLength(30);

                    b.Property<string>("wkey").HasMaxLength(10);

                    b.HasKey("id");

                    // flow_transition is the last table in the target model. Because this
                    // migration's Up and Down change only flow_instance, its columns, like those
                    // of every table other than flow_instance, are described here but not altered.
                    b.ToTable("flow_transition");
                });
        }
    }
}
