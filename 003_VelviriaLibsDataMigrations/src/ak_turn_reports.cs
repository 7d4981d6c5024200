using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations;

public partial class ak_turn_reports : Migration
{
    /// <summary>
    /// Removes the turn report tables, the counter reference and turn mode on turns and the personel role,
    /// and restores the patient relation foreign key with restricted delete.
    /// </summary>
    /// <param name="migrationBuilder">The migration builder.</param>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropped first so the same key can be re-added at the end with restricted delete.
        migrationBuilder.DropForeignKey(
            name: "FK_AkPatientRelations_AkPatients_PatientId",
            table: "AkPatientRelations");

        // Must go before the CounterId index and column are dropped, since SQL Server refuses to
        // drop a column that a constraint or index still uses.
        migrationBuilder.DropForeignKey(
            name: "FK_AkTurns_AkPersonels_CounterId",
            table: "AkTurns");

        migrationBuilder.DropTable(
            name: "AkTurnReportItems");

        migrationBuilder.DropTable(
            name: "AkTurnReports");

        migrationBuilder.DropIndex(
            name: "IX_AkTurns_CounterId",
            table: "AkTurns");

        migrationBuilder.DropColumn(
            name: "CounterId",
            table: "AkTurns");

        migrationBuilder.DropColumn(
            name: "TurnMode",
            table: "AkTurns");

        migrationBuilder.DropColumn(
            name: "Role",
            table: "AkPersonels");

        // Re-created last with Restrict, so deleting a patient that still has relations is
        // refused.
        migrationBuilder.AddForeignKey(
            name: "FK_AkPatientRelations_AkPatients_PatientId",
            table: "AkPatientRelations",
            column: "PatientId",
            principalTable: "AkPatients",
            principalColumn: "Id",
            onDelete: ReferentialAction.Restrict);
    }
}
