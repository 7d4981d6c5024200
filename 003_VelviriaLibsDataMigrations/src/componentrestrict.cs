/*
 * Switches the foreign key from TrProductComponents.ProductId to TrProducts.Id from cascading
 * deletes to restricted deletes, and Down switches it back.
 */
#nullable disable
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220524114606_component-restrict")]
    public partial class componentrestrict : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The key is dropped first and re-added under the same name, so the delete rule
            // changes without a name clash.
            migrationBuilder.DropForeignKey(
                name: "FK_TrProductComponents_TrProducts_ProductId",
                table: "TrProductComponents");

            // With Restrict, deleting a product that still has component rows fails instead of
            // removing those rows.
            migrationBuilder.AddForeignKey(
                name: "FK_TrProductComponents_TrProducts_ProductId",
                table: "TrProductComponents",
                column: "ProductId",
                principalTable: "TrProducts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_TrProductComponents_TrProducts_ProductId",
                table: "TrProductComponents");

            // Cascade again makes deleting a product also delete its component rows.
            migrationBuilder.AddForeignKey(
                name: "FK_TrProductComponents_TrProducts_ProductId",
                table: "TrProductComponents",
                column: "ProductId",
                principalTable: "TrProducts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
