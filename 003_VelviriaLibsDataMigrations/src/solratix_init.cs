/*
 * Rolls back a schema migration: Down drops fifteen Ak-prefixed tables one after another and then
 * resets the declared store type of CaldalinCharges.UnitPrice, leaving that column non-nullable.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class solratix_init : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped one call at a time in this order; if foreign keys link them, a
            // referencing table must go before the table it points to, so reordering these calls
            // can make Down fail.
            migrationBuilder.DropTable(
                name: "AkDoctorSchedules");

            migrationBuilder.DropTable(
                name: "AkDoctorServices");

            migrationBuilder.DropTable(
                name: "AkPersonels");

            migrationBuilder.DropTable(
                name: "AkTurnAttachments");

            migrationBuilder.DropTable(
                name: "AkTurnDescs");

            migrationBuilder.DropTable(
                name: "AkPermissionGroups");

            migrationBuilder.DropTable(
                name: "AkPositions");

            migrationBuilder.DropTable(
                name: "AkTurns");

            migrationBuilder.DropTable(
                name: "AkClinics");

            migrationBuilder.DropTable(
                name: "AkDoctors");

            migrationBuilder.DropTable(
                name: "AkPatients");

            migrationBuilder.DropTable(
                name: "AkServices");

            migrationBuilder.DropTable(
                name: "AkCities");

            migrationBuilder.DropTable(
                name: "AkServiceSections");

            migrationBuilder.DropTable(
                name: "AkCountries");

            // Both types are 18 digits with 2 after the point and differ only in spelling case, so
            // this rewrites the recorded column type rather than changing stored values.
            migrationBuilder.AlterColumn<decimal>(
                name: "UnitPrice",
                table: "CaldalinCharges",
                type: "decimal(18,2)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,2)");
        }
    }
}
