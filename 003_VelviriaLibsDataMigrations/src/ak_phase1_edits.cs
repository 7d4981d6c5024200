/*
 * Reverts a schema change: it drops the AkLogs and AkPatientRelations tables, removes added
 * columns from AkTurns, AkServices and AkPersonels, folds AkHolidays back to one Date column, and
 * makes AkTurns.Time and ClinicId required again.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class ak_phase1_edits : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AkLogs");

            migrationBuilder.DropTable(
                name: "AkPatientRelations");

            migrationBuilder.DropColumn(
                name: "ServicePrice",
                table: "AkTurns");

            migrationBuilder.DropColumn(
                name: "TurnStatus",
                table: "AkTurns");

            migrationBuilder.DropColumn(
                name: "TurnType",
                table: "AkTurns");

            migrationBuilder.DropColumn(
                name: "BasePrice",
                table: "AkServices");

            migrationBuilder.DropColumn(
                name: "Permissions",
                table: "AkPersonels");

            // FromDate is discarded, so after the rename below each holiday's single Date holds
            // its former UntilDate value.
            migrationBuilder.DropColumn(
                name: "FromDate",
                table: "AkHolidays");

            migrationBuilder.RenameColumn(
                name: "UntilDate",
                table: "AkHolidays",
                newName: "Date");

            // Making Time non-nullable needs a value for existing null rows, so they receive the
            // zero duration 00:00:00.
            migrationBuilder.AlterColumn<TimeSpan>(
                name: "Time",
                table: "AkTurns",
                type: "time",
                nullable: false,
                defaultValue: new TimeSpan(0, 0, 0, 0, 0),
                oldClrType: typeof(TimeSpan),
                oldType: "time",
                oldNullable: true);

            // Null ClinicId values become 0 here, which may not match any existing clinic row.
            migrationBuilder.AlterColumn<int>(
                name: "ClinicId",
                table: "AkTurns",
                type: "int",
                nullable: false,
                defaultValue: 0,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);
        }
    }
}
