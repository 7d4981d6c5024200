/*
 * Rolls back the production_costs migration by dropping the PrFormulaCosts and PrProductionCosts
 * tables.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class production_costs : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "PrFormulaCosts");

            // Dropping a table also deletes its rows, so rolling back discards any stored cost
            // data.
            migrationBuilder.DropTable(
                name: "PrProductionCosts");
        }
    }
}
