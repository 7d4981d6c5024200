/*
 * Undoes the service factor schema in this Entity Framework Core migration's Down step by dropping
 * four tables in a fixed order.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class service_factors : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "TrServiceFactorArticles");

            migrationBuilder.DropTable(
                name: "TrTaxServiceFactors");

            migrationBuilder.DropTable(
                name: "TrServices");

            // Dropped last; any table still holding a foreign key to it would make this drop fail.
            migrationBuilder.DropTable(
                name: "TrServiceFactors");
        }
    }
}
