/*
 * Applies and reverts a schema change that links the production and product-expiry tables to a
 * sale-year table and a warehouse table, and makes the formula-component warehouse link optional.
 * Up drops the formula-component warehouse foreign key and adds the new non-null columns. It then
 * loosens that warehouse column, indexes the new columns and adds all the foreign keys, including
 * the dropped one again. Down undoes every step in reverse dependency order: constraints first,
 * then indexes, then columns. Finally it restores the non-null warehouse column and its cascading
 * key.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240121135041_fac_missed-dependencies")]
    public partial class fac_misseddependencies : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The constraint is dropped first so that the WarehouseId column it covers can be
            // altered to nullable further down; it is recreated once the alteration is done.
            migrationBuilder.DropForeignKey(
                name: "FK_FacFormulaComponents_TrWarehouses_WarehouseId",
                table: "FacFormulaComponents");

            // Rows already in the table receive 0 in this column, so the later foreign key to
            // MainSaleMali can be created only if the table is empty or a MainSaleMali row with Id
            // 0 exists.
            migrationBuilder.AddColumn<int>(
                name: "SaleMaliId",
                table: "TrProductExpires",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Like SaleMaliId, existing rows get 0 here, which the later foreign key to
            // TrWarehouses must be able to match.
            migrationBuilder.AddColumn<int>(
                name: "WarehouseId",
                table: "TrProductExpires",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // FacProductions gets the same pair of non-null columns as TrProductExpires, with the
            // same default of 0 for existing rows.
            migrationBuilder.AddColumn<int>(
                name: "SaleMaliId",
                table: "FacProductions",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "WarehouseId",
                table: "FacProductions",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // After this change a formula component may have no warehouse; Down makes the column
            // non-null again.
            migrationBuilder.AlterColumn<int>(
                name: "WarehouseId",
                table: "FacFormulaComponents",
                type: "int",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "int");

            // Each new foreign-key column gets its own index; Down drops these only after the
            // constraints that use them are gone.
            migrationBuilder.CreateIndex(
                name: "IX_TrProductExpires_SaleMaliId",
                table: "TrProductExpires",
                column: "SaleMaliId");

            migrationBuilder.CreateIndex(
                name: "IX_TrProductExpires_WarehouseId",
                table: "TrProductExpires",
                column: "WarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_FacProductions_SaleMaliId",
                table: "FacProductions",
                column: "SaleMaliId");

            migrationBuilder.CreateIndex(
                name: "IX_FacProductions_WarehouseId",
                table: "FacProductions",
                column: "WarehouseId");

            // No onDelete is given here, so the recreated key no longer cascades as the one
            // restored by Down does.
            migrationBuilder.AddForeignKey(
                name: "FK_FacFormulaComponents_TrWarehouses_WarehouseId",
                table: "FacFormulaComponents",
                column: "WarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id");

            // Restrict means a MainSaleMali row cannot be deleted while any production still
            // refers to it.
            migrationBuilder.AddForeignKey(
                name: "FK_FacProductions_MainSaleMali_SaleMaliId",
                table: "FacProductions",
                column: "SaleMaliId",
                principalTable: "MainSaleMali",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // With Restrict, deleting a warehouse fails while productions still reference it.
            migrationBuilder.AddForeignKey(
                name: "FK_FacProductions_TrWarehouses_WarehouseId",
                table: "FacProductions",
                column: "WarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // This key and the next one apply the same Restrict rule to product-expiry rows as to
            // productions.
            migrationBuilder.AddForeignKey(
                name: "FK_TrProductExpires_MainSaleMali_SaleMaliId",
                table: "TrProductExpires",
                column: "SaleMaliId",
                principalTable: "MainSaleMali",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_TrProductExpires_TrWarehouses_WarehouseId",
                table: "TrProductExpires",
                column: "WarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // All five foreign keys are removed before the indexes and columns they depend on.
            migrationBuilder.DropForeignKey(
                name: "FK_FacFormulaComponents_TrWarehouses_WarehouseId",
                table: "FacFormulaComponents");

            migrationBuilder.DropForeignKey(
                name: "FK_FacProductions_MainSaleMali_SaleMaliId",
                table: "FacProductions");

            migrationBuilder.DropForeignKey(
                name: "FK_FacProductions_TrWarehouses_WarehouseId",
                table: "FacProductions");

            migrationBuilder.DropForeignKey(
                name: "FK_TrProductExpires_MainSaleMali_SaleMaliId",
                table: "TrProductExpires");

            migrationBuilder.DropForeignKey(
                name: "FK_TrProductExpires_TrWarehouses_WarehouseId",
                table: "TrProductExpires");

            // The indexes can be dropped only after the constraints above, and the columns only
            // after these indexes.
            migrationBuilder.DropIndex(
                name: "IX_TrProductExpires_SaleMaliId",
                table: "TrProductExpires");

            migrationBuilder.DropIndex(
                name: "IX_TrProductExpires_WarehouseId",
                table: "TrProductExpires");

            migrationBuilder.DropIndex(
                name: "IX_FacProductions_SaleMaliId",
                table: "FacProductions");

            migrationBuilder.DropIndex(
                name: "IX_FacProductions_WarehouseId",
                table: "FacProductions");

            // Dropping the four added columns discards whatever sale-year and warehouse values
            // were stored in them.
            migrationBuilder.DropColumn(
                name: "SaleMaliId",
                table: "TrProductExpires");

            migrationBuilder.DropColumn(
                name: "WarehouseId",
                table: "TrProductExpires");

            migrationBuilder.DropColumn(
                name: "SaleMaliId",
                table: "FacProductions");

            migrationBuilder.DropColumn(
                name: "WarehouseId",
                table: "FacProductions");

            // The column is made non-null again with 0 as its default. The foreign key below then
            // requires every value to match an existing warehouse.
            migrationBuilder.AlterColumn<int>(
                name: "WarehouseId",
                table: "FacFormulaComponents",
                type: "int",
                nullable: false,
                defaultValue: 0,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);

            // The original cascading behaviour returns, so deleting a warehouse removes its
            // formula components again.
            migrationBuilder.AddForeignKey(
                name: "FK_FacFormulaComponents_TrWarehouses_WarehouseId",
                table: "FacFormulaComponents",
                column: "WarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
