/*
 * Adds a required integer TaxFactorStatus column to the TrTaxFactors table when applied, and
 * removes it again when the migration is rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230602135559_tax_factorStatus")]
    public partial class tax_factorStatus : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is not nullable, rows already in the table need a value, so each
            // existing row gets 0.
            migrationBuilder.AddColumn<int>(
                name: "TaxFactorStatus",
                table: "TrTaxFactors",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored status values, so rolling back and
            // reapplying leaves every row at 0.
            migrationBuilder.DropColumn(
                name: "TaxFactorStatus",
                table: "TrTaxFactors");
        }
    }
}
