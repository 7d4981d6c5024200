/*
 * An Entity Framework Core migration that adds a nullable Desc text column to ExChequeStatuses and
 * makes the ChequeId index on ExPaymentArticles unique; Down undoes both changes.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220427082057_chequeStatusDesc")]
    public partial class chequeStatusDesc : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The index is dropped first so that the recreate below can reuse its name with a
            // different uniqueness.
            migrationBuilder.DropIndex(
                name: "IX_ExPaymentArticles_ChequeId",
                table: "ExPaymentArticles");

            migrationBuilder.AddColumn<string>(
                name: "Desc",
                table: "ExChequeStatuses",
                type: "nvarchar(max)",
                nullable: true);

            // The filter lets any number of rows have a null ChequeId, while each non-null
            // ChequeId may appear once; existing duplicates make this step fail.
            migrationBuilder.CreateIndex(
                name: "IX_ExPaymentArticles_ChequeId",
                table: "ExPaymentArticles",
                column: "ChequeId",
                unique: true,
                filter: "[ChequeId] IS NOT NULL");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_ExPaymentArticles_ChequeId",
                table: "ExPaymentArticles");

            // Rolling back discards any stored Desc values.
            migrationBuilder.DropColumn(
                name: "Desc",
                table: "ExChequeStatuses");

            // This restores the plain, non-unique index.
            migrationBuilder.CreateIndex(
                name: "IX_ExPaymentArticles_ChequeId",
                table: "ExPaymentArticles",
                column: "ChequeId");
        }
    }
}
