/*
 * Entity Framework Core migration that adds three columns to the TrTaxFactors table when applied
 * and drops them again when rolled back.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230508091139_complete_trTaxFactors")]
    public partial class complete_trTaxFactors : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in the table get NULL here and need no default.
            migrationBuilder.AddColumn<string>(
                name: "ConfirmationReferenceId",
                table: "TrTaxFactors",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Errors",
                table: "TrTaxFactors",
                type: "nvarchar(max)",
                nullable: true);

            // Because this column is NOT NULL, existing rows need the default value to be added,
            // and each of them starts with IsSuccess set to false.
            migrationBuilder.AddColumn<bool>(
                name: "IsSuccess",
                table: "TrTaxFactors",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Undoes Up by dropping the same three columns, which discards any values stored in them.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "ConfirmationReferenceId",
                table: "TrTaxFactors");

            migrationBuilder.DropColumn(
                name: "Errors",
                table: "TrTaxFactors");

            migrationBuilder.DropColumn(
                name: "IsSuccess",
                table: "TrTaxFactors");
        }
    }
}
