/*
 * Defines the rollback step of an Entity Framework Core migration tied to MyContext, which removes
 * fifteen tables when the migration is reverted. The attributes register the class under its
 * migration id so the migration tooling can find it and run Down.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Persistence.Migrations
{
    [DbContext(typeof(prirovia.Models.MyContext))]
    [Migration("20200508032712_v1911")]
    public partial class DropLegacySchema : Migration
    {
        /// <summary>
        /// The tooling calls Down when rolling the database back past this migration, and each
        /// DropTable call adds one drop operation in the order written.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops the whole table with its rows, so the data held there is lost on rollback.
            migrationBuilder.DropTable(
                name: "account");

            migrationBuilder.DropTable(
                name: "app");

            migrationBuilder.DropTable(
                name: "appmenu");

            migrationBuilder.DropTable(
                name: "authority");

            migrationBuilder.DropTable(
                name: "enum");

            migrationBuilder.DropTable(
                name: "flow_instance");

            migrationBuilder.DropTable(
                name: "flow_scheme");

            migrationBuilder.DropTable(
                name: "flow_transition");

            migrationBuilder.DropTable(
                name: "label");

            migrationBuilder.DropTable(
                name: "logs");

            migrationBuilder.DropTable(
                name: "organ");

            migrationBuilder.DropTable(
                name: "organrole");

            migrationBuilder.DropTable(
                name: "permission");

            migrationBuilder.DropTable(
                name: "roles");

            migrationBuilder.DropTable(
                name: "setting");
        }
    }
}
