/*
 * Rolls an Entity Framework Core migration back by dropping ten tables and then removing the
 * IsAlternativePerson column from FloatPersonRelations. The calls are queued on the
 * MigrationBuilder and run in the order written.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class elevator_init : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table deletes its rows too, so rolling back loses all data stored in
            // these tables.
            migrationBuilder.DropTable(
                name: "ElContracts");

            migrationBuilder.DropTable(
                name: "ElDeviceInsurances");

            migrationBuilder.DropTable(
                name: "ElPersonGroupItems");

            migrationBuilder.DropTable(
                name: "ElServiceArticleDevices");

            migrationBuilder.DropTable(
                name: "ElUndoneServices");

            migrationBuilder.DropTable(
                name: "ElPersonGroups");

            migrationBuilder.DropTable(
                name: "ElPersonDevices");

            migrationBuilder.DropTable(
                name: "ElServiceArticles");

            migrationBuilder.DropTable(
                name: "ElServices");

            migrationBuilder.DropTable(
                name: "ElServicemen");

            // Only the one column is removed here, so FloatPersonRelations and the data in its
            // other columns remain after the rollback.
            migrationBuilder.DropColumn(
                name: "IsAlternativePerson",
                table: "FloatPersonRelations");
        }
    }
}
