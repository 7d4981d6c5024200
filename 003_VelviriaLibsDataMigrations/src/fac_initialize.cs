/*
 * Reverts a schema migration: Down drops the Fac tables and TrProductExpires, then removes the
 * AccountId link and the WarehouseType column from TrWarehouses, ordering its steps so no
 * constraint or index still refers to what it removes.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class fac_initialize : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key on TrWarehouses.AccountId is dropped first, because that column
            // cannot be dropped while a constraint still uses it.
            migrationBuilder.DropForeignKey(
                name: "FK_TrWarehouses_AccAccounts_AccountId",
                table: "TrWarehouses");

            migrationBuilder.DropTable(
                name: "FacFormulaComponents");

            migrationBuilder.DropTable(
                name: "FacFormulaCosts");

            migrationBuilder.DropTable(
                name: "FacProductionComponents");

            migrationBuilder.DropTable(
                name: "FacProductionCosts");

            migrationBuilder.DropTable(
                name: "TrProductExpires");

            migrationBuilder.DropTable(
                name: "FacProductions");

            migrationBuilder.DropTable(
                name: "FacFormulas");

            migrationBuilder.DropTable(
                name: "FacLines");

            // The index on AccountId goes before the column itself, for the same reason.
            migrationBuilder.DropIndex(
                name: "IX_TrWarehouses_AccountId",
                table: "TrWarehouses");

            migrationBuilder.DropColumn(
                name: "AccountId",
                table: "TrWarehouses");

            migrationBuilder.DropColumn(
                name: "WarehouseType",
                table: "TrWarehouses");
        }
    }
}
