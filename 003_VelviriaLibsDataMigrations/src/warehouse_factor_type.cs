/*
 * Entity Framework Core migration whose Up adds a required integer WarehouseFactorType column to
 * TrWarehouseFactors and whose Down removes it again.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230304111955_warehouse_factor_type")]
    public partial class warehouse_factor_type : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is NOT NULL, so the default of 0 is what existing rows receive when the
            // column is added.
            migrationBuilder.AddColumn<int>(
                name: "WarehouseFactorType",
                table: "TrWarehouseFactors",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored WarehouseFactorType value.
            migrationBuilder.DropColumn(
                name: "WarehouseFactorType",
                table: "TrWarehouseFactors");
        }
    }
}
