/*
 * Entity Framework Core migration that links cashier settings to a marketer group and a marketer,
 * and links service article products to a unit and a warehouse. Up adds four int columns, indexes
 * each one, and then adds a foreign key on each. Down undoes these steps in reverse: foreign keys
 * first, then indexes, then columns. Each step depends on the one before it, because a foreign key
 * or index needs its column and a column cannot be dropped while a constraint or index uses it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240910095207_tr_cashier_marketer")]
    public partial class tr_cashier_marketer : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both marketer columns are nullable, so existing cashier settings rows get null and
            // need no default value.
            migrationBuilder.AddColumn<int>(
                name: "MarketerGroupId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "MarketerId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            // UnitId is nullable, so existing product rows stay without a unit. WarehouseId is
            // not, and existing rows get warehouse 1, the one service products were sold from
            // before they recorded their own.
            migrationBuilder.AddColumn<int>(
                name: "UnitId",
                table: "ElServiceArticleProducts",
                type: "int",
                nullable: true);

            // SQL Server rejects adding a NOT NULL column to a table that already has rows unless
            // a default is given. The default value of 1 fills those rows and stays as a column
            // default for later inserts that leave WarehouseId out.
            migrationBuilder.AddColumn<int>(
                name: "WarehouseId",
                table: "ElServiceArticleProducts",
                type: "int",
                nullable: false,
                defaultValue: 1);

            // Each new foreign key column gets its own index. This speeds up joins and lookups by
            // that column, and the checks SQL Server runs when a referenced row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_MarketerGroupId",
                table: "TrUserCashierSettings",
                column: "MarketerGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_MarketerId",
                table: "TrUserCashierSettings",
                column: "MarketerId");

            migrationBuilder.CreateIndex(
                name: "IX_ElServiceArticleProducts_UnitId",
                table: "ElServiceArticleProducts",
                column: "UnitId");

            migrationBuilder.CreateIndex(
                name: "IX_ElServiceArticleProducts_WarehouseId",
                table: "ElServiceArticleProducts",
                column: "WarehouseId");

            // SQL Server checks the existing rows when these constraints are added: a null unit
            // passes, and warehouse 1 must exist if the table holds rows. Restrict means a unit
            // still used by a product cannot be deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleProducts_TrUnits_UnitId",
                table: "ElServiceArticleProducts",
                column: "UnitId",
                principalTable: "TrUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleProducts_TrWarehouses_WarehouseId",
                table: "ElServiceArticleProducts",
                column: "WarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // No onDelete is passed, so EF uses ReferentialAction.NoAction. SQL Server then
            // refuses to delete a marketer group or marketer that some cashier settings row still
            // references.
            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_TrMarketerGroups_MarketerGroupId",
                table: "TrUserCashierSettings",
                column: "MarketerGroupId",
                principalTable: "TrMarketerGroups",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_TrMarketers_MarketerId",
                table: "TrUserCashierSettings",
                column: "MarketerId",
                principalTable: "TrMarketers",
                principalColumn: "Id");
        }

        /// <summary>
        /// Dropping the foreign keys first frees the indexes and columns they depend on. Changing
        /// this order makes the later drops fail.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleProducts_TrUnits_UnitId",
                table: "ElServiceArticleProducts");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleProducts_TrWarehouses_WarehouseId",
                table: "ElServiceArticleProducts");

            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_TrMarketerGroups_MarketerGroupId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_TrMarketers_MarketerId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_MarketerGroupId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_MarketerId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_ElServiceArticleProducts_UnitId",
                table: "ElServiceArticleProducts");

            migrationBuilder.DropIndex(
                name: "IX_ElServiceArticleProducts_WarehouseId",
                table: "ElServiceArticleProducts");

            // Dropping these columns discards their values. Running Up again brings back null
            // marketer and unit links and sets every WarehouseId to 1, whatever each row held
            // before.
            migrationBuilder.DropColumn(
                name: "MarketerGroupId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "MarketerId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "UnitId",
                table: "ElServiceArticleProducts");

            migrationBuilder.DropColumn(
                name: "WarehouseId",
                table: "ElServiceArticleProducts");
        }
    }
}
