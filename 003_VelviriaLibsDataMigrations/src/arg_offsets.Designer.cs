using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class arg_offsets : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_AccDocReferences_ArgOffsets_ArgonOffsetId",
                table: "AccDocReferences");

            migrationBuilder.DropTable(
                name: "ArgOffsets");

            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_ArgonOffsetId",
                table: "AccDocReferences");

            migrationBuilder.DropColumn(
                name: "ArgonOffsetId",
                table: "AccDocReferences");

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "TrSellFactorArticles",
                type: "DECIMAL(18,5)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,5)");

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "TrBuyFactorArticles",
                type: "DECIMAL(18,5)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,5)");
        }
    }
}
