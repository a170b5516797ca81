using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Models;

namespace xcenter.Migrations
{
    [DbContext(typeof(MyContext))]
    [Migration("20191107112233_v1905_up1")]
    public class v1905_up1 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "avatar",
                table: "account",
                maxLength: 150,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "qrtoken",
                table: "account",
                maxLength: 150,
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn("avatar", table: "account");
            migrationBuilder.DropColumn("qrtoken", table: "account");
        }

        /// <summary>
        /// 创建模型版本 
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.0-rtm-35687")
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
        }

    }
}
