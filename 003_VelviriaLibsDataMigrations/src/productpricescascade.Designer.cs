using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220716092209_productprices-cascade")]
    public partial class productpricescascade : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_TrProductPrices_TrPriceTypes_PriceTypeId",
                table: "TrProductPrices");

            migrationBuilder.DropForeignKey(
                name: "FK_TrProductPrices_TrProducts_ProductId",
                table: "TrProductPrices");

            migrationBuilder.AddForeignKey(
                name: "FK_TrProductPrices_TrPriceTypes_PriceTypeId",
                table: "TrProductPrices",
                column: "PriceTypeId",
                principalTable: "TrPriceTypes",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_TrProductPrices_TrProducts_ProductId",
                table: "TrProductPrices",
                column: "ProductId",
                principalTable: "TrProducts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_TrProductPrices_TrPriceTypes_PriceTypeId",
                table: "TrProductPrices");

            migrationBuilder.DropForeignKey(
                name: "FK_TrProductPrices_TrProducts_ProductId",
                table: "TrProductPrices");

            migrationBuilder.AddForeignKey(
                name: "FK_TrProductPrices_TrPriceTypes_PriceTypeId",
                table: "TrProductPrices",
                column: "PriceTypeId",
                principalTable: "TrPriceTypes",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_TrProductPrices_TrProducts_ProductId",
                table: "TrProductPrices",
                column: "ProductId",
                principalTable: "TrProducts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
