using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Models;

namespace xcenter.Migrations
{
    [DbContext(typeof(MyContext))]
    [Migration("20200226091914_v1905_up2")]
    partial class v1905_up2
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            modelBuilder.Entity("Models.Account", b =>
                {
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

                    b.Property<string>("account")
                        .HasMaxLength(30);

                    b.Property<string>("avatar")
                        .HasMaxLength(150);

                    b.Property<long>("create");

                    b.Property<string>("department")
                        .HasMaxLength(500);

                    b.Property<string>("dinguserid")
                        .HasMaxLength(50);

                    b.Property<string>("jobnumber")
                        .HasMaxLength(30);

                    b.Property<string>("name")
                        .HasMaxLength(30);

                    b.Property<string>("password")
                        .HasMaxLength(50);

                    b.Property<string>("position")
                        .HasMaxLength(30);

                    b.Property<string>("qrtoken")
                        .HasMaxLength(150);

                    b.Property<string>("role")
                        .HasMaxLength(50);

                    b.Property<string>("sid")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<int>("state");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.Property<string>("wxopenid")
                        .HasMaxLength(50);

                    b.Property<string>("wxuserid")
                        .HasMaxLength(50);

                    b.HasKey("id");

                    b.ToTable("account");
                });

            modelBuilder.Entity("Models.App", b =>
                {
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

                    b.Property<string>("app")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("host")
                        .HasMaxLength(50);

                    b.Property<int>("https");

                    b.Property<string>("name")
                        .HasMaxLength(30);

                    b.Property<int>("sort");

                    b.Property<string>("token")
                        .HasMaxLength(50);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("app");
                });

            modelBuilder.Entity("Models.AppMenu", b =>
                {
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

                    b.Property<string>("app")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("appto")
                        .HasMaxLength(50);

                    b.Property<string>("authority")
                        .HasMaxLength(100);

                    b.Property<string>("code")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("icon")
                        .HasMaxLength(150);

                    b.Property<string>("link")
                        .HasMaxLength(50);

                    b.Property<string>("name")
                        .HasMaxLength(30);

                    b.Property<string>("parent")
                        .HasMaxLength(50);

                    b.Property<int>("sort");

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("appmenu");
                });

            modelBuilder.Entity("Models.Authority", b =>
                {
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

                    b.Property<string>("app")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("code")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("description")
                        .HasMaxLength(300);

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

            modelBuilder.Entity("Models.Enum", b =>
                {
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

                    b.Property<string>("app")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("description")
                        .HasMaxLength(300);

                    b.Property<string>("key")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("label")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("parent")
                        .HasMaxLength(50);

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
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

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
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

                    b.Property<string>("clientip")
                        .HasMaxLength(50);

                    b.Property<string>("comments")
                        .HasMaxLength(500);

                    b.Property<string>("key")
                        .HasMaxLength(50);

                    b.Property<string>("method")
                        .HasMaxLength(50);

                    b.Property<string>("model")
                        .HasMaxLength(50);

                    b.Property<string>("organ")
                        .HasMaxLength(50);

                    b.Property<string>("sid")
                        .HasMaxLength(50);

                    b.Property<string>("time")
                        .HasMaxLength(50);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("logs");
                });

            modelBuilder.Entity("Models.Organ", b =>
                {
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

                    b.Property<long>("create");

                    b.Property<string>("fullname")
                        .HasMaxLength(100);

                    b.Property<string>("name")
                        .IsRequired()
                        .HasMaxLength(30);

                    b.Property<string>("parent")
                        .HasMaxLength(50);

                    b.Property<int>("sort");

                    b.Property<int>("state");

                    b.Property<string>("type")
                        .HasMaxLength(50);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("organ");
                });

            modelBuilder.Entity("Models.OrganRole", b =>
                {
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

                    b.Property<long>("create");

                    b.Property<string>("organ")
                        .IsRequired()
                        .HasMaxLength(30);

                    b.Property<string>("role")
                        .IsRequired()
                        .HasMaxLength(50);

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
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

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
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

                    b.Property<string>("code")
                        .IsRequired()
                        .HasMaxLength(30);

                    b.Property<long>("create");

                    b.Property<string>("name")
                        .IsRequired()
                        .HasMaxLength(50);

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
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

                    b.Property<string>("description")
                        .HasMaxLength(500);

                    b.Property<string>("key")
                        .HasMaxLength(100);

                    b.Property<string>("value")
                        .HasMaxLength(512);

                    b.Property<string>("wkey")
                        .IsRequired()
                        .HasMaxLength(15);

                    b.HasKey("id");

                    b.ToTable("setting");
                });

            modelBuilder.Entity("Welnonex.Flow.Models.FlowInstance", b =>
                {
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

                    b.Property<string>("activity_id")
                        .HasMaxLength(50);

                    b.Property<string>("activity_uidlist")
                        .HasMaxLength(1500);

                    b.Property<string>("code")
                        .HasMaxLength(30);

                    b.Property<long>("create");

                    b.Property<string>("create_uid")
                        .HasMaxLength(50);

                    b.Property<string>("description")
                        .HasMaxLength(500);

                    b.Property<int>("finish");

                    b.Property<int>("level");

                    b.Property<string>("module")
                        .HasMaxLength(30);

                    b.Property<string>("module_id")
                        .HasMaxLength(150);

                    b.Property<string>("module_url")
                        .HasMaxLength(150);

                    b.Property<string>("previous_id")
                        .HasMaxLength(50);

                    b.Property<string>("previous_uidlist")
                        .HasMaxLength(1500);

                    b.Property<string>("scheme_content");

                    b.Property<string>("scheme_id")
                        .HasMaxLength(50);

                    b.Property<string>("scheme_title")
                        .HasMaxLength(50);

                    b.Property<int>("state");

                    b.Property<string>("title")
                        .HasMaxLength(50);

                    b.Property<long>("trigger");

                    b.Property<string>("wkey")
                        .HasMaxLength(10);

                    b.Property<string>("workrecord_id")
                        .HasMaxLength(50);

                    b.Property<string>("workrecord_list")
                        .HasMaxLength(2000);

                    b.HasKey("id");

                    b.ToTable("flow_instance");
                });

            modelBuilder.Entity("Welnonex.Flow.Models.FlowScheme", b =>
                {
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

                    b.Property<string>("code")
                        .HasMaxLength(30);

                    b.Property<string>("content");

                    b.Property<long>("create");

                    b.Property<string>("title")
                        .HasMaxLength(50);

                    b.Property<string>("type")
                        .HasMaxLength(10);

                    b.Property<long>("update");

                    b.Property<string>("wkey")
                        .HasMaxLength(10);

                    b.HasKey("id");

                    b.ToTable("flow_scheme");
                });

            modelBuilder.Entity("Welnonex.Flow.Models.FlowTransition", b =>
                {
                    b.Property<string>("id")
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(50);

                    b.Property<long>("create");

                    b.Property<int>("finish");

                    b.Property<string>("from_id")
                        .HasMaxLength(30);

                    b.Property<string>("from_name")
                        .HasMaxLength(30);

                    b.Property<string>("instance_id")
                        .HasMaxLength(50);

                    b.Property<string>("notice_msgid")
                        .HasMaxLength(50);

                    b.Property<long>("notice_time");

                    b.Property<int>("notice_type");

                    b.Property<string>("notice_userid")
                        .HasMaxLength(50);

                    b.Property<string>("remarks");

                    b.Property<int>("state");

                    b.Property<string>("to_id")
                        .HasMaxLength(30);

                    b.Property<string>("to_name")
                        .HasMaxLength(30);

                    b.Property<string>("userid")
                        .HasMaxLength(30);

                    b.Property<string>("username")
                        .HasMaxLength(30);

                    b.Property<string>("wkey")
                        .HasMaxLength(10);

                    b.HasKey("id");

                    b.ToTable("flow_transition");
                });
#pragma warning restore 612, 618
        }
    }
}
