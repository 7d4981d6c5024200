/*
 * An Entity Framework Core migration that adds a deviation quantity and a second warehouse
 * reference to production components and adds a boolean flag to product expiry rows. Up drops the
 * existing warehouse foreign key and re-creates it without a cascade delete. Down undoes each step
 * in reverse order and puts cascade delete back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240124111953_fac_deviation")]
    public partial class fac_deviation : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The constraint is dropped here and re-added under the same name at the end of Up, so
            // that its delete rule changes while Down can still find it by name.
            migrationBuilder.DropForeignKey(
                name: "FK_FacProductionComponents_TrWarehouses_WarehouseId",
                table: "FacProductionComponents");

            // Existing expiry rows get false, because the column is non-nullable.
            migrationBuilder.AddColumn<bool>(
                name: "IsIncrease",
                table: "TrProductExpires",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // DECIMAL(18,4) keeps four fractional digits, so 12.34567 is stored as 12.3457.
            // Existing rows start at 0.
            migrationBuilder.AddColumn<decimal>(
                name: "DeviationQuantity",
                table: "FacProductionComponents",
                type: "DECIMAL(18,4)",
                nullable: false,
                defaultValue: 0m);

            // Non-nullable with a default of 0, so every existing component row is set to
            // warehouse id 0.
            migrationBuilder.AddColumn<int>(
                name: "InPorcessWarehouseId",
                table: "FacProductionComponents",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // The index is created before the foreign key that uses this column, so lookups on the
            // key are indexed.
            migrationBuilder.CreateIndex(
                name: "IX_FacProductionComponents_InPorcessWarehouseId",
                table: "FacProductionComponents",
                column: "InPorcessWarehouseId");

            // No onDelete is given, so the default NoAction applies and deleting a referenced
            // warehouse does not delete these rows.
            migrationBuilder.AddForeignKey(
                name: "FK_FacProductionComponents_TrWarehouses_InPorcessWarehouseId",
                table: "FacProductionComponents",
                column: "InPorcessWarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_FacProductionComponents_TrWarehouses_WarehouseId",
                table: "FacProductionComponents",
                column: "WarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id");

        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Both constraints and the index depend on the columns, so they are dropped before the
            // columns.
            migrationBuilder.DropForeignKey(
                name: "FK_FacProductionComponents_TrWarehouses_InPorcessWarehouseId",
                table: "FacProductionComponents");

            migrationBuilder.DropForeignKey(
                name: "FK_FacProductionComponents_TrWarehouses_WarehouseId",
                table: "FacProductionComponents");

            migrationBuilder.DropIndex(
                name: "IX_FacProductionComponents_InPorcessWarehouseId",
                table: "FacProductionComponents");

            migrationBuilder.DropColumn(
                name: "IsIncrease",
                table: "TrProductExpires");

            migrationBuilder.DropColumn(
                name: "DeviationQuantity",
                table: "FacProductionComponents");

            migrationBuilder.DropColumn(
                name: "InPorcessWarehouseId",
                table: "FacProductionComponents");

            // Cascade is restored, so deleting a warehouse again deletes the production components
            // that point to it.
            migrationBuilder.AddForeignKey(
                name: "FK_FacProductionComponents_TrWarehouses_WarehouseId",
                table: "FacProductionComponents",
                column: "WarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
