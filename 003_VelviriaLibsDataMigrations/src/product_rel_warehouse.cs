/*
 * Adds an optional warehouse link to product relations by giving TrProductRelations a nullable
 * WarehouseId column, an index on it and a foreign key to TrWarehouses.Id; Down removes them in
 * reverse order.
 */
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230208082727_product_rel_warehouse")]
    public partial class product_rel_warehouse : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing relation rows get null and need no warehouse value.
            migrationBuilder.AddColumn<int>(
                name: "WarehouseId",
                table: "TrProductRelations",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_TrProductRelations_WarehouseId",
                table: "TrProductRelations",
                column: "WarehouseId");

            // NoAction means the database rejects deleting or rekeying a warehouse still
            // referenced by a relation instead of cascading.
            migrationBuilder.AddForeignKey(
                name: "FK_TrProductRelations_TrWarehouses_WarehouseId",
                table: "TrProductRelations",
                column: "WarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id",
                onUpdate: ReferentialAction.NoAction,
                onDelete: ReferentialAction.NoAction);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint goes first because the column cannot be dropped while the key still
            // references it.
            migrationBuilder.DropForeignKey(
                name: "FK_TrProductRelations_TrWarehouses_WarehouseId",
                table: "TrProductRelations");

            migrationBuilder.DropIndex(
                name: "IX_TrProductRelations_WarehouseId",
                table: "TrProductRelations");

            // Dropping the column discards every stored warehouse link.
            migrationBuilder.DropColumn(
                name: "WarehouseId",
                table: "TrProductRelations");
        }
    }
}
