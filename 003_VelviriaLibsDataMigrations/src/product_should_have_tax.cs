/*
 * An Entity Framework Core migration that adds a non-nullable boolean column to the TrProducts
 * table when applied and removes it when rolled back.
 */
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240501084522_product_should_have_tax")]
    public partial class product_should_have_tax : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, the default of false fills every existing row,
            // stored as a SQL Server bit (0).
            migrationBuilder.AddColumn<bool>(
                name: "ShouldHaveTaxInFormalFactors",
                table: "TrProducts",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards its stored values, so applying Up again resets every
            // product to false.
            migrationBuilder.DropColumn(
                name: "ShouldHaveTaxInFormalFactors",
                table: "TrProducts");
        }
    }
}
