/*
 * Adds a nullable "app" text column of at most 50 characters to the "setting" and "label" tables,
 * and drops both columns again on rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Persistence.Migrations
{
    public partial class AddAppSettingAndLabelColumns : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Being nullable, the column can be added to tables that already have rows, which are
            // left null.
            migrationBuilder.AddColumn<string>(
                name: "app",
                table: "setting",
                maxLength: 50,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "app",
                table: "label",
                maxLength: 50,
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards any values stored in these columns.
            migrationBuilder.DropColumn(
                name: "app",
                table: "setting");

            migrationBuilder.DropColumn(
                name: "app",
                table: "label");
        }
    }
}
