/*
 * Makes deleting a product row in TrProducts also delete its TrProductComponents rows, by
 * re-creating the ProductId foreign key with cascade delete. Down re-creates the key without an
 * explicit delete action.
 */
#nullable disable
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable
namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220423110153_componentcascade")]
    public partial class componentcascade : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // MigrationBuilder cannot alter a foreign key in place, so the old constraint is
            // dropped before the same name is re-added.
            migrationBuilder.DropForeignKey(
                name: "FK_TrProductComponents_TrProducts_ProductId",
                table: "TrProductComponents");

            migrationBuilder.AddForeignKey(
                name: "FK_TrProductComponents_TrProducts_ProductId",
                table: "TrProductComponents",
                column: "ProductId",
                principalTable: "TrProducts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_TrProductComponents_TrProducts_ProductId",
                table: "TrProductComponents");

            // Leaving out onDelete falls back to NoAction, so the database rejects deleting a
            // product that still has components.
            migrationBuilder.AddForeignKey(
                name: "FK_TrProductComponents_TrProducts_ProductId",
                table: "TrProductComponents",
                column: "ProductId",
                principalTable: "TrProducts",
                principalColumn: "Id");
        }
    }
}
