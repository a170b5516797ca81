/*
 * Describes the Entity Framework Core model for MyContext as it stands after the existing
 * migrations: fifteen entity types, each mapped to a MySQL table through the Pomelo provider. When
 * a new migration is added, the tooling builds a model from BuildModel and compares it with the
 * model that MyContext configures now; the differences become that migration's schema steps. Each
 * entity entry gives its type name as a string, then column types, lengths, required flags, a
 * single-column primary key and a table name. No entity declares a relationship or an index.
 * Editing this by hand changes what the next migration assumes already exists in the database.
 */
using System;
using Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Pomelo.EntityFrameworkCore.MySql.Infrastructure;

#nullable disable

namespace prirovia.Migrations
{
    [DbContext(typeof(MyContext))]
    partial class MyContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // MaxIdentifierLength 64 matches MySQL's limit on identifier names, so EF shortens any
            // generated key or constraint name longer than that. For example, the key name "PK_"
            // plus "prirovia_flow_transition" is 27 characters and stays as it is.
            modelBuilder
                .HasAnnotation("ProductVersion", "8.0.0")
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Entities are named by string rather than by CLR type, so the snapshot keeps
            // describing the recorded shape even after the classes in Models change. Properties
            // appear with the key first and the rest in alphabetical order.
            modelBuilder.Entity("Models.Account", b =>
                {
                    // The key column has no value-generation setting, so every insert must already
                    // carry an id of at most 50 characters.
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // A string property without IsRequired maps to a nullable column, so account,
                    // and every similar column below, may hold NULL.
                    b.Property<string>("account")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("avatar")
                        .HasColumnType("varchar(150)")
                        .HasMaxLength(150);

                    // longtext has no length set in the model, so config has no 50- or 500-style
                    // cap like the varchar columns.
                    b.Property<string>("config")
                        .HasColumnType("longtext");

                    // long and int properties are non-nullable value types, so an entity saved
                    // without setting create stores 0 rather than NULL.
                    b.Property<long>("create")
                        .HasColumnType("bigint");

                    // varchar lengths count characters, so department accepts up to 500 of them.
                    // In MySQL's strict mode a longer value is rejected; in non-strict mode it is
                    // cut to 500.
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

                    // IsRequired makes sid a NOT NULL column, so the database rejects an insert or
                    // update that leaves it null, and SaveChanges throws.
                    b.Property<string>("sid")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<int>("state")
                        .HasColumnType("int");

                    b.Property<string>("telphone")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    // wkey is a required varchar(15) in most entities here. A change to its width
                    // or nullability has to be made on each entity separately, because nothing in
                    // the model shares it.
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

                    // The primary key is the single id column, so a second row with the same id is
                    // rejected by the database.
                    b.HasKey("id");

                    // The (string)null cast picks the ToTable overload that takes a schema name.
                    // Passing null means no schema is set, so the table is created in the database
                    // the connection points at.
                    b.ToTable("prirovia_account", (string)null);
                });

            // App is mapped to prirovia_app. Its only required text columns are app and wkey.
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

                    // https is stored as a non-nullable int, not as a boolean column, and defaults
                    // to 0 when left unset.
                    b.Property<int>("https")
                        .HasColumnType("int");

                    b.Property<string>("name")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    // sort is non-nullable, so rows that never set it all hold 0 and tie with each
                    // other.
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

                    b.ToTable("prirovia_app", (string)null);
                });

            // AppMenu is mapped to prirovia_appmenu. Apart from the key, only wkey is required, so
            // every other column may be NULL.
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

                    // authority allows up to 100 characters, twice the 50 used for Authority.code.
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

                    // mobi_bgc is the narrowest column in this entity, at 10 characters.
                    b.Property<string>("mobi_bgc")
                        .HasColumnType("varchar(10)")
                        .HasMaxLength(10);

                    b.Property<string>("mobi_link")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("name")
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    // parent has the same 50-character width as id, but no foreign key is declared
                    // for it, so the database does not check its value against any row.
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

                    b.ToTable("prirovia_appmenu", (string)null);
                });

            // Authority requires app, code, name and wkey, so an insert missing any of them fails
            // at the database.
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

                    // type is an int here, whereas FlowScheme stores its type as varchar(10).
                    b.Property<int>("type")
                        .HasColumnType("int");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_authority", (string)null);
                });

            // The entity name Enum is only a string in this call, so it does not collide with
            // System.Enum, which the using directive imports.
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

                    // key is a reserved word in MySQL. Pomelo quotes identifiers with backticks in
                    // the SQL it generates, so the column name works as it is.
                    b.Property<string>("key")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("label")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // parent is a plain nullable string. Nothing in the model links it to another
                    // prirovia_enum row.
                    b.Property<string>("parent")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<int>("sort")
                        .HasColumnType("int");

                    b.Property<int>("state")
                        .HasColumnType("int");

                    // system is a non-nullable int alongside state and sort, so all three store 0
                    // when not set.
                    b.Property<int>("system")
                        .HasColumnType("int");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_enum", (string)null);
                });

            // In FlowInstance, FlowScheme and FlowTransition, wkey is nullable and limited to 10
            // characters. Most other entities declare it as required with 15 characters.
            modelBuilder.Entity("Models.FlowInstance", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("activity_id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // activity_uidlist and previous_uidlist are each bounded at 1500 characters.
                    // Values built by appending to them must stay within that limit, or the
                    // strict-mode and non-strict-mode handling described for varchar applies.
                    b.Property<string>("activity_uidlist")
                        .HasColumnType("varchar(1500)")
                        .HasMaxLength(1500);

                    // create and trigger are both bigint. Like every long property here, each
                    // stores 0 when not set.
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

                    // scheme_content is longtext, with no length limit in the model, while
                    // scheme_code and scheme_title are bounded at 30 and 50 characters.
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

                    // trigger is also a MySQL reserved word and depends on the same backtick
                    // quoting as key.
                    b.Property<long>("trigger")
                        .HasColumnType("bigint");

                    b.Property<string>("view_url")
                        .HasColumnType("varchar(250)")
                        .HasMaxLength(250);

                    b.Property<string>("wkey")
                        .HasColumnType("varchar(10)")
                        .HasMaxLength(10);

                    b.Property<string>("workrecord_id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // workrecord_list allows 2000 characters, the widest bounded column in
                    // FlowInstance.
                    b.Property<string>("workrecord_list")
                        .HasColumnType("varchar(2000)")
                        .HasMaxLength(2000);

                    b.HasKey("id");

                    b.ToTable("prirovia_flow_instance", (string)null);
                });

            // FlowScheme keeps its content in a longtext column and has both create and update
            // bigint columns. No entity declares a foreign key to it.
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

                    // type is a 10-character string column here, not an int as in Authority and
                    // Roles.
                    b.Property<string>("type")
                        .HasColumnType("varchar(10)")
                        .HasMaxLength(10);

                    // update is a reserved word in MySQL and relies on the provider's identifier
                    // quoting.
                    b.Property<long>("update")
                        .HasColumnType("bigint");

                    b.Property<string>("wkey")
                        .HasColumnType("varchar(10)")
                        .HasMaxLength(10);

                    b.HasKey("id");

                    b.ToTable("prirovia_flow_scheme", (string)null);
                });

            // FlowTransition stores instance_id as a plain nullable 50-character string. Since no
            // relationship is declared, deleting a FlowInstance row leaves its transitions in
            // place.
            modelBuilder.Entity("Models.FlowTransition", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<long>("create")
                        .HasColumnType("bigint");

                    b.Property<int>("finish")
                        .HasColumnType("int");

                    // from_id and to_id, with their names, are limited to 30 characters, not the
                    // 50 used for the keys in this model.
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

                    // notice_time and notice_type are non-nullable and store 0 when not set, while
                    // the other notice_ columns can be NULL.
                    b.Property<long>("notice_time")
                        .HasColumnType("bigint");

                    b.Property<int>("notice_type")
                        .HasColumnType("int");

                    b.Property<string>("notice_userid")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // remarks is longtext, so its length is not limited in the model.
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

                    // userid and username are limited to 30 characters, not the 50 used for the id
                    // columns.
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

                    b.ToTable("prirovia_flow_transition", (string)null);
                });

            // Label requires key, label and wkey, while app may be NULL. No unique index is
            // declared, so the database accepts repeated key values.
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

                    b.ToTable("prirovia_label", (string)null);
                });

            // Logs requires only wkey among its text columns, so a log row can be saved with every
            // other text field empty.
            modelBuilder.Entity("Models.Logs", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<string>("clientip")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // comments is bounded at 500 characters, so longer text follows MySQL's
                    // varchar overflow handling in strict or non-strict mode.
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

                    b.ToTable("prirovia_logs", (string)null);
                });

            // Organ is the only entity here whose primary key is not the id column. It is keyed by
            // key.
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

                    // id in Organ is an ordinary nullable column with no uniqueness rule, so two
                    // rows may share an id value.
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // name is required in Organ and limited to 30 characters.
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

                    // The primary key is key, so inserts must supply it, and lookups by primary
                    // key use it rather than id.
                    b.HasKey("key");

                    b.ToTable("prirovia_organ", (string)null);
                });

            // OrganRole requires organ, role, sid and wkey, so every row must carry all four.
            modelBuilder.Entity("Models.OrganRole", b =>
                {
                    b.Property<string>("id")
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    b.Property<long>("create")
                        .HasColumnType("bigint");

                    // organ here is limited to 30 characters, while Organ.key and Permission.organ
                    // allow 50.
                    b.Property<string>("organ")
                        .IsRequired()
                        .HasColumnType("varchar(30)")
                        .HasMaxLength(30);

                    b.Property<string>("role")
                        .IsRequired()
                        .HasColumnType("varchar(50)")
                        .HasMaxLength(50);

                    // sid here allows 100 characters, twice the width of the sid column in Account
                    // and Permission.
                    b.Property<string>("sid")
                        .IsRequired()
                        .HasColumnType("varchar(100)")
                        .HasMaxLength(100);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_organrole", (string)null);
                });

            // Permission requires code, organ, sid and wkey. state is a non-nullable int that
            // stores 0 when not set.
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

                    b.ToTable("prirovia_permission", (string)null);
                });

            // Roles requires code, name, permission and wkey.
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

                    // permission is the widest bounded column in the model, at 4000 characters,
                    // and it is also required. An empty string satisfies NOT NULL, but null does
                    // not.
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

                    b.ToTable("prirovia_roles", (string)null);
                });

            // Setting holds key and value pairs with an optional app. Both key and value are
            // nullable, and no unique index is declared, so the database allows duplicate keys for
            // the same app.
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

                    // value is longtext, so setting values have no length limit in the model,
                    // unlike key, which is capped at 100 characters.
                    b.Property<string>("value")
                        .HasColumnType("longtext");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasColumnType("varchar(15)")
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("prirovia_setting", (string)null);
                });
#pragma warning restore 612, 618
        }
    }
}
