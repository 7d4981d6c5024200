/*
 * Rolls back a schema change by dropping the TrTaxBackFactors table and giving the TrTaxFactors
 * column its earlier name.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class tr_tax_back_factors : Migration
    {
        /// <inheritdoc />
       
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also discards every row stored in it.
            migrationBuilder.DropTable(
                name: "TrTaxBackFactors");

            // Restores the column name RefrenceId, spelled exactly that way.
            migrationBuilder.RenameColumn(
                name: "ReferenceId",
                table: "TrTaxFactors",
                newName: "RefrenceId");
        }
    }
}
