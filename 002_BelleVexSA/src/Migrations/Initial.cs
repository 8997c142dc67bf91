using Microsoft.EntityFrameworkCore.Migrations;

namespace BelleVex.SA.Migrations
{
    public partial class Initial : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }

        /// <summary>
        /// Runs when the database is reverted past this migration; every table is removed with all
        /// its rows, so nothing stored survives.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops run in the listed order, and a table still referenced by another's foreign key
            // cannot be dropped where constraints are enforced.
            migrationBuilder.DropTable(
                name: "Activity");

            migrationBuilder.DropTable(
                name: "Customers");

            migrationBuilder.DropTable(
                name: "Dates");

            migrationBuilder.DropTable(
                name: "ExternalDocuments");

            migrationBuilder.DropTable(
                name: "GroupAssignments");

            migrationBuilder.DropTable(
                name: "SkiRaces");

            migrationBuilder.DropTable(
                name: "Staff");

            migrationBuilder.DropTable(
                name: "TicketFeedbacks");

            migrationBuilder.DropTable(
                name: "TicketLevels");

            migrationBuilder.DropTable(
                name: "Tickets");

            migrationBuilder.DropTable(
                name: "TimeRecordings");

            migrationBuilder.DropTable(
                name: "TimeRecordingTicketItems");

            migrationBuilder.DropTable(
                name: "TimeRecordingTimeItems");

            migrationBuilder.DropTable(
                name: "ValueLists");
        }
    }
}
