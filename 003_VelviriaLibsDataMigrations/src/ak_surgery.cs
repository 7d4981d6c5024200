/*
 * Rolls back an EF Core migration by dropping the three AkSurgery tables, then restoring a
 * nullable ClinicId link from AkTurns to AkClinics with its index and foreign key.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class ak_surgery : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The two dependent-named tables are dropped before AkSurgery, so any foreign keys
            // they hold toward it are removed first.
            migrationBuilder.DropTable(
                name: "AkSurgeryReceives");

            migrationBuilder.DropTable(
                name: "AkSurgeryServices");

            migrationBuilder.DropTable(
                name: "AkSurgery");

            // Nullable so existing AkTurns rows can gain the column without a value.
            migrationBuilder.AddColumn<int>(
                name: "ClinicId",
                table: "AkTurns",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_AkTurns_ClinicId",
                table: "AkTurns",
                column: "ClinicId");

            // Restrict stops deletion of a clinic that turns still reference.
            migrationBuilder.AddForeignKey(
                name: "FK_AkTurns_AkClinics_ClinicId",
                table: "AkTurns",
                column: "ClinicId",
                principalTable: "AkClinics",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
