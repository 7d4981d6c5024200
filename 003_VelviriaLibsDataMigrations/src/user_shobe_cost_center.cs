/*
 * Adds two optional references to the cashier settings table, one to a float group and one to a
 * float item, each indexed and enforced by a foreign key. Down undoes Up in reverse dependency
 * order.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Velviria.Libs.Data;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20221119092840_user_shobe_cost_center")]
    public partial class user_shobe_cost_center : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both columns are nullable, so existing rows get NULL and the add succeeds on a
            // populated table; NULL also passes the foreign keys added below.
            migrationBuilder.AddColumn<int>(
                name: "ShobeCostCenterGroupId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "ShobeCostCenterId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            // Each new column gets its own single-column index, which serves lookups and joins
            // through the foreign keys.
            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_ShobeCostCenterGroupId",
                table: "TrUserCashierSettings",
                column: "ShobeCostCenterGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_ShobeCostCenterId",
                table: "TrUserCashierSettings",
                column: "ShobeCostCenterId");

            // A non-null value must match an existing Id: ShobeCostCenterGroupId 5 needs a
            // FloatGroups row with Id 5. The keys come after the columns because each needs its
            // column.
            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_FloatGroups_ShobeCostCenterGroupId",
                table: "TrUserCashierSettings",
                column: "ShobeCostCenterGroupId",
                principalTable: "FloatGroups",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_FloatItems_ShobeCostCenterId",
                table: "TrUserCashierSettings",
                column: "ShobeCostCenterId",
                principalTable: "FloatItems",
                principalColumn: "Id");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Keys go first, then indexes, then columns, because each later step uses what the
            // earlier ones remove; dropping a column still used by a key or index would fail.
            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_FloatGroups_ShobeCostCenterGroupId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_FloatItems_ShobeCostCenterId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_ShobeCostCenterGroupId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_ShobeCostCenterId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "ShobeCostCenterGroupId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "ShobeCostCenterId",
                table: "TrUserCashierSettings");
        }
    }
}
