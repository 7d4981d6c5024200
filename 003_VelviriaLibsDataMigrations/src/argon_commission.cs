/*
 * Undoes the argon commission schema change by removing the commission tables and the
 * ArgonCommissionId link from AccDocReferences.
 */
#pragma warning disable CA1814

using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations;

public partial class argon_commission : Migration
{
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // This constraint points at ArgonCommissions, so it must be dropped before that table can
        // be dropped.
        migrationBuilder.DropForeignKey(
            name: "FK_AccDocReferences_ArgonCommissions_ArgonCommissionId",
            table: "AccDocReferences");

        migrationBuilder.DropTable(
            name: "ArgonCommissionFills");

        migrationBuilder.DropTable(
            name: "ArgonCommissions");

        // The index is dropped before its column is removed.
        migrationBuilder.DropIndex(
            name: "IX_AccDocReferences_ArgonCommissionId",
            table: "AccDocReferences");

        migrationBuilder.DropColumn(
            name: "ArgonCommissionId",
            table: "AccDocReferences");
    }
}
