/*
 * An Entity Framework Core migration that adds three columns to two existing tables when applied
 * and drops them again when rolled back. Up and Down mirror each other column for column.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240227092330_doc_transfer")]
    public partial class doc_transfer : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "ShobeCode",
                table: "FloatPersons",
                type: "nvarchar(max)",
                nullable: true);

            // The column is non-nullable, so the default of false is needed to fill it on AccDocs
            // rows that already exist.
            migrationBuilder.AddColumn<bool>(
                name: "IsTransfered",
                table: "AccDocs",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Nullable, so existing AccDocs rows are left null.
            migrationBuilder.AddColumn<int>(
                name: "SourceUId",
                table: "AccDocs",
                type: "int",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes these columns together with any values stored in them.
            migrationBuilder.DropColumn(
                name: "ShobeCode",
                table: "FloatPersons");

            migrationBuilder.DropColumn(
                name: "IsTransfered",
                table: "AccDocs");

            migrationBuilder.DropColumn(
                name: "SourceUId",
                table: "AccDocs");
        }
    }
}
