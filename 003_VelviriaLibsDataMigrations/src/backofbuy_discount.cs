/*
 * An Entity Framework Core migration that adds a required decimal Discount column to the
 * TrBackOfBuysArticles and TrBackOfBuys tables, and drops both columns when rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20221001114436_backofbuy_discount")]
    public partial class backofbuy_discount : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so every existing row gets the 0.0 default;
            // DECIMAL(18,2) allows 16 digits before the point and 2 after it.
            migrationBuilder.AddColumn<decimal>(
                name: "Discount",
                table: "TrBackOfBuysArticles",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0.0m);

            // The same column definition is repeated here for the parent table.
            migrationBuilder.AddColumn<decimal>(
                name: "Discount",
                table: "TrBackOfBuys",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0.0m);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes any discount values stored in these columns.
            migrationBuilder.DropColumn(
                name: "Discount",
                table: "TrBackOfBuysArticles");

            migrationBuilder.DropColumn(
                name: "Discount",
                table: "TrBackOfBuys");
        }
    }
}
