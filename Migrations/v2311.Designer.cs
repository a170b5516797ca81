using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

namespace prirovia.Migrations
{
    public partial class v2311 : Migration
    {
        /// <summary>
        /// The model as it stood after this migration's Up ran. EF Core passes it to the SQL
        /// generator when it applies this migration, and rebuilds the snapshot from it when the
        /// migration after this one is removed. The next migration is diffed against
        /// MyContextModelSnapshot, not against this model.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // ProductVersion records the EF Core tooling that wrote this snapshot.
            // MaxIdentifierLength 64 is the MySQL identifier limit, so EF shortens any generated
            // key or index name longer than 64 characters.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.8")
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Entity names are CLR full type names given as strings. Tables are matched by their
            // ToTable name, so renaming the class Models.Account alone changes no table.
            modelBuilder.Entity("Models.Account", b =>
                {
                    // Every primary key in this snapshot is a varchar(50) string with no value
                    // generation configured. The application must supply the key before insert,
                    // and two rows with the same key fail on the primary key constraint.
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("account")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("avatar")
                        .HasColumnType("varchar(150)")
                        .HasMaxLength(150);

                    // longtext holds up to 4 GB in MySQL. It cannot be part of a key or index
                    // without a prefix length, so config is only read back, never searched by.
                    b.Property<string>("config")
                        .HasColumnType("longtext");

                    b.Property<long>("create")
                        .HasColumnType("bigint");

                    b.Property<string>("department")
                        .HasColumnType("varchar(500)")
                        .HasMaxLength(500);

                    b.Property<string>("dinguserid")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("jobnumber")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("name")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("password")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("position")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("qrtoken")
                        .HasColumnType("varchar(150)")
                        .HasMaxLength(150);

                    b.Property<string>("role")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("sessionkey")
                        .HasColumnType("varchar(200)")
                        .HasMaxLength(200);

                    b.Property<string>("sessiontos")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // IsRequired maps to NOT NULL. String columns here without it are nullable,
                    // while int and bigint properties are non-nullable value types and so are
                    // always NOT NULL. An unset int state is stored as 0, not null.
                    b.Property<string>("sid")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<int>("state")
                        .HasColumnType("int");

                    b.Property<string>("telphone")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    // wkey is NOT NULL varchar(15) on most tables, but the flow tables declare it
                    // nullable varchar(10). A wkey of 11 to 15 characters fits every other table
                    // but not the flow tables.
                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.Property<string>("wxopenid")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("wxuserid")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // The snapshot declares no foreign keys or indexes on any table. Columns such
                    // as role, sid, app, parent and organ refer to other rows by string only, and
                    // the database does not check that the target exists or cascade deletes.
                    b.HasKey("id");

                    // ToTable fixes the physical name. Renaming the entity or property in code
                    // does not rename prirovia_account; changing the [Table] name on Account
                    // produces a table rename in the next migration, editing this string does not.
                    b.ToTable("prirovia_account");
                });

            // app is NOT NULL here but nullable in prirovia_appmenu, prirovia_label and prirovia_setting. A menu,
            // label or setting can exist with no app, while an App row cannot.
            modelBuilder.Entity("Models.App", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("app")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("host")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<int>("https")
                        .HasColumnType("int");

                    b.Property<string>("name")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<int>("sort")
                        .HasColumnType("int");

                    b.Property<string>("token")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_app");
                });

            // parent points at another menu id by value only. A cycle or a dangling parent is not
            // rejected by the schema, so any tree walk over these rows must guard against both.
            modelBuilder.Entity("Models.AppMenu", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("app")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("appto")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("authority")
                        .HasColumnType("varchar(100)")
                        .HasMaxLength(100);

                    b.Property<string>("code")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("icon")
                        .HasColumnType("varchar(150)")
                        .HasMaxLength(150);

                    b.Property<string>("link")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("name")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("parent")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("platform")
                        .HasColumnType("varchar(100)")
                        .HasMaxLength(100);

                    b.Property<int>("sort")
                        .HasColumnType("int");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_appmenu");
                });

            modelBuilder.Entity("Models.Authority", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("app")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("code")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("description")
                        .HasColumnType("varchar(300)")
                        .HasMaxLength(300);

                    b.Property<string>("name")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<int>("type")
                        .HasColumnType("int");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_authority");
                });

            // key and label are NOT NULL, but nothing here makes key unique. Two enum rows with
            // the same app and key can coexist, and lookups by key must decide which one wins.
            modelBuilder.Entity("Models.Enum", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("app")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("description")
                        .HasColumnType("varchar(300)")
                        .HasMaxLength(300);

                    b.Property<string>("key")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("label")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("parent")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<int>("sort")
                        .HasColumnType("int");

                    b.Property<int>("state")
                        .HasColumnType("int");

                    b.Property<int>("system")
                        .HasColumnType("int");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_enum");
                });

            // Snapshot of a running workflow. scheme_content copies the scheme's longtext content,
            // so later edits to prirovia_flow_scheme do not reach instances already started from it.
            modelBuilder.Entity("Models.FlowInstance", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("activity_id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // activity_uidlist and previous_uidlist hold several ids in one varchar(1500).
                    // With ids up to 50 characters plus a separator, that is at most about 29 ids.
                    // A longer list fails or is truncated depending on the MySQL sql_mode.
                    b.Property<string>("activity_uidlist")
                        .HasColumnType("varchar(1500)")
                        .HasMaxLength(1500);

                    b.Property<long>("create")
                        .HasColumnType("bigint");

                    b.Property<string>("create_uid")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("description")
                        .HasColumnType("varchar(500)")
                        .HasMaxLength(500);

                    b.Property<int>("finish")
                        .HasColumnType("int");

                    b.Property<int>("level")
                        .HasColumnType("int");

                    b.Property<string>("previous_id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("previous_uidlist")
                        .HasColumnType("varchar(1500)")
                        .HasMaxLength(1500);

                    b.Property<string>("scheme_code")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("scheme_content")
                        .HasColumnType("longtext");

                    b.Property<string>("scheme_id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("scheme_title")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<int>("state")
                        .HasColumnType("int");

                    b.Property<string>("title")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<long>("trigger")
                        .HasColumnType("bigint");

                    b.Property<string>("view_url")
                        .HasColumnType("varchar(250)")
                        .HasMaxLength(250);

                    // This wkey is nullable and only 10 characters, narrower than the NOT NULL
                    // varchar(15) used outside the flow tables.
                    b.Property<string>("wkey")
                        .HasColumnType("varchar(10)")
                        .HasMaxLength(10);

                    b.Property<string>("workrecord_id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // workrecord_list is capped at 2000 characters, so the number of work records
                    // one instance can list is bounded by the length of their ids.
                    b.Property<string>("workrecord_list")
                        .HasColumnType("varchar(2000)")
                        .HasMaxLength(2000);

                    b.HasKey("id");

                    b.ToTable("prirovia_flow_instance");
                });

            modelBuilder.Entity("Models.FlowScheme", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("code")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("content")
                        .HasColumnType("longtext");

                    b.Property<long>("create")
                        .HasColumnType("bigint");

                    b.Property<string>("title")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("type")
                        .HasColumnType("varchar(10)")
                        .HasMaxLength(10);

                    b.Property<long>("update")
                        .HasColumnType("bigint");

                    b.Property<string>("wkey")
                        .HasColumnType("varchar(10)")
                        .HasMaxLength(10);

                    b.HasKey("id");

                    b.ToTable("prirovia_flow_scheme");
                });

            // Each row records one step of a flow instance, linked by instance_id as a plain
            // string. The schema does not stop transitions from outliving their instance.
            modelBuilder.Entity("Models.FlowTransition", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<long>("create")
                        .HasColumnType("bigint");

                    b.Property<int>("finish")
                        .HasColumnType("int");

                    // from_id and to_id are varchar(30), narrower than the 50-character ids used
                    // for rows. They hold whatever step identifiers the scheme content defines,
                    // which must stay within 30 characters.
                    b.Property<string>("from_id")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("from_name")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("instance_id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("notice_msgid")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<long>("notice_time")
                        .HasColumnType("bigint");

                    b.Property<int>("notice_type")
                        .HasColumnType("int");

                    b.Property<string>("notice_userid")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("remarks")
                        .HasColumnType("longtext");

                    b.Property<int>("state")
                        .HasColumnType("int");

                    b.Property<string>("to_id")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("to_name")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    // userid is varchar(30) while prirovia_account.id is varchar(50). Any id stored
                    // here must be 30 characters or fewer to fit.
                    b.Property<string>("userid")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("username")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("wkey")
                        .HasColumnType("varchar(10)")
                        .HasMaxLength(10);

                    b.HasKey("id");

                    b.ToTable("prirovia_flow_transition");
                });

            modelBuilder.Entity("Models.Label", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("app")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("key")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("label")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_label");
                });

            modelBuilder.Entity("Models.Logs", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("clientip")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("comments")
                        .HasColumnType("varchar(500)")
                        .HasMaxLength(500);

                    b.Property<long>("create")
                        .HasColumnType("bigint");

                    b.Property<string>("key")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("method")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("model")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("organ")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("sid")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_logs");
                });

            // Organ is the only entity keyed on key rather than id. Here id is an ordinary
            // nullable column with no uniqueness, so references to an organ go through key.
            modelBuilder.Entity("Models.Organ", b =>
                {
                    b.Property<string>("key")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<long>("create")
                        .HasColumnType("bigint");

                    b.Property<string>("fullname")
                        .HasColumnType("varchar(100)")
                        .HasMaxLength(100);

                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("name")
                        .IsRequired()
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("parent")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<int>("sort")
                        .HasColumnType("int");

                    b.Property<int>("state")
                        .HasColumnType("int");

                    b.Property<string>("type")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    // The primary key is key. Moving [Key] on Organ to id would make the next
                    // migration drop and recreate the primary key on prirovia_organ.
                    b.HasKey("key");

                    b.ToTable("prirovia_organ");
                }); 

            // organ is varchar(30) here while prirovia_organ.key is varchar(50). Only organ keys of 30
            // characters or fewer can be assigned a role through this table.
            modelBuilder.Entity("Models.OrganRole", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<long>("create")
                        .HasColumnType("bigint");

                    b.Property<string>("organ")
                        .IsRequired()
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("role")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // sid is varchar(100) here but varchar(50) in prirovia_account, prirovia_permission and
                    // prirovia_logs. A value longer than 50 fits this table only.
                    b.Property<string>("sid")
                        .IsRequired()
                        .HasColumnType("varchar(100)")
                        .HasMaxLength(100);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_organrole");
                });

            // code, organ and sid are all NOT NULL, so every permission row names both an organ
            // and a sid. Nothing enforces one row per combination.
            modelBuilder.Entity("Models.Permission", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("code")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("organ")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("sid")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<int>("state")
                        .HasColumnType("int");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_permission");
                });

            // code is varchar(30) here, while prirovia_authority.code and prirovia_permission.code are
            // varchar(50).
            modelBuilder.Entity("Models.Roles", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("code")
                        .IsRequired()
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<long>("create")
                        .HasColumnType("bigint");

                    b.Property<string>("name")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // permission is a single NOT NULL varchar(4000). Under a 4-byte character set
                    // such as utf8mb4 that is up to 16,000 bytes, which counts toward MySQL's
                    // 65,535-byte row limit. A role with no permissions must store an empty
                    // string, not null.
                    b.Property<string>("permission")
                        .IsRequired()
                        .HasColumnType("varchar(4000)")
                        .HasMaxLength(4000);

                    b.Property<int>("type")
                        .HasColumnType("int");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_roles");
                });

            // key is nullable and not unique. A setting lookup by app and key can match zero or
            // several rows, and an app-less setting has a null app.
            modelBuilder.Entity("Models.Setting", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("app")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("description")
                        .HasColumnType("varchar(500)")
                        .HasMaxLength(500);

                    b.Property<string>("key")
                        .HasColumnType("varchar(100)")
                        .HasMaxLength(100);

                    // value is longtext, so settings are stored as unbounded text and any type
                    // conversion happens in application code.
                    b.Property<string>("value")
                        .HasColumnType("longtext");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_setting");
                });
        }
    }
}
