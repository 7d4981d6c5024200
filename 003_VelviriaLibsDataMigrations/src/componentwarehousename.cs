/*
 * EF Core migration that ties product components to warehouses. Up adds a nullable Name column and
 * a required WarehouseId to TrProductComponents, backfills existing rows, then indexes the column
 * and adds a foreign key to TrWarehouses. Down undoes this in reverse: key, index, then both
 * columns.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220528074306_component-warehouse-name")]
    public partial class componentwarehousename : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "Name",
                table: "TrProductComponents",
                type: "nvarchar(max)",
                nullable: true);

            // The default of 0 lets a non-null column be added to a table that already holds rows;
            // those rows keep 0 until the update below.
            migrationBuilder.AddColumn<int>(
                name: "WarehouseId",
                table: "TrProductComponents",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Runs before the foreign key is created so existing rows point at a real warehouse;
            // every row gets the same single Id, and if either table is empty nothing is updated.
            migrationBuilder.Sql(@"BEGIN
                    IF(EXISTS(SELECT 0 FROM TrProductComponents) AND EXISTS(SELECT 0 FROM TrWarehouses))
                    UPDATE TrProductComponents SET WarehouseId = (SELECT TOP 1 Id FROM TrWarehouses)
                    END");

            migrationBuilder.CreateIndex(
                name: "IX_TrProductComponents_WarehouseId",
                table: "TrProductComponents",
                column: "WarehouseId");

            // Restrict blocks deleting a warehouse that components still reference.
            migrationBuilder.AddForeignKey(
                name: "FK_TrProductComponents_TrWarehouses_WarehouseId",
                table: "TrProductComponents",
                column: "WarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key and index go first because they depend on WarehouseId.
            migrationBuilder.DropForeignKey(
                name: "FK_TrProductComponents_TrWarehouses_WarehouseId",
                table: "TrProductComponents");

            migrationBuilder.DropIndex(
                name: "IX_TrProductComponents_WarehouseId",
                table: "TrProductComponents");

            migrationBuilder.DropColumn(
                name: "Name",
                table: "TrProductComponents");

            migrationBuilder.DropColumn(
                name: "WarehouseId",
                table: "TrProductComponents");
        }
    }
}
