/*
 * Changes the database schema: it drops the TrTaxBackFactors table, removes the EditDate and
 * EditTaxId columns from TrTaxFactors, and adds a required integer Row column.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20241123103304_tr_tax_back_factors_revert")]
    /// <inheritdoc />
    public partial class tr_tax_back_factors_revert : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the table deletes every row it holds.
            migrationBuilder.DropTable(
                name: "TrTaxBackFactors");

            // Values stored in EditDate and EditTaxId are lost when these columns are dropped.
            migrationBuilder.DropColumn(
                name: "EditDate",
                table: "TrTaxFactors");

            migrationBuilder.DropColumn(
                name: "EditTaxId",
                table: "TrTaxFactors");

            // The column is non-nullable, so existing TrTaxFactors rows are filled with the
            // default value 0.
            migrationBuilder.AddColumn<int>(
                name: "Row",
                table: "TrTaxFactors",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }
    }
}
