/*
 * Reverts the TrBackOfBuys schema on rollback. It removes the customer link and the
 * TrBackOfBuysArticles table, then restores a buy-factor link, four value columns, and a nullable
 * link from TrBackOfSellArticles. Constraints are dropped before the index and column they use,
 * and added only after their columns and indexes exist.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    public partial class backofbuy : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This foreign key is on CustomerId, so it has to go before that column's index and
            // the column itself can be dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_TrBackOfBuys_FloatItems_CustomerId",
                table: "TrBackOfBuys");

            // Dropping the table deletes every article row it holds.
            migrationBuilder.DropTable(
                name: "TrBackOfBuysArticles");

            migrationBuilder.DropIndex(
                name: "IX_TrBackOfBuys_CustomerId",
                table: "TrBackOfBuys");

            migrationBuilder.DropColumn(
                name: "CustomerId",
                table: "TrBackOfBuys");

            // The rename keeps the stored values. When the foreign key is added further down, each
            // value must match an Id in TrBuyFactors.
            migrationBuilder.RenameColumn(
                name: "UId",
                table: "TrBackOfBuys",
                newName: "BuyFactorId");

            // This column is nullable, so existing rows get null and no default is needed.
            migrationBuilder.AddColumn<int>(
                name: "TrBackOfBuysId",
                table: "TrBackOfSellArticles",
                type: "int",
                nullable: true);

            // Non-nullable columns need a default to fill existing rows: 0 here, and false for
            // IsWholeBack.
            migrationBuilder.AddColumn<decimal>(
                name: "Cost",
                table: "TrBackOfBuys",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                name: "Discount",
                table: "TrBackOfBuys",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                name: "Extra",
                table: "TrBackOfBuys",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<bool>(
                name: "IsWholeBack",
                table: "TrBackOfBuys",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfSellArticles_TrBackOfBuysId",
                table: "TrBackOfSellArticles",
                column: "TrBackOfBuysId");

            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfBuys_BuyFactorId",
                table: "TrBackOfBuys",
                column: "BuyFactorId");

            // With Restrict, deleting a TrBuyFactors row that TrBackOfBuys still references is
            // refused.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBackOfBuys_TrBuyFactors_BuyFactorId",
                table: "TrBackOfBuys",
                column: "BuyFactorId",
                principalTable: "TrBuyFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // No onDelete is given, so the ReferentialAction parameter default, NoAction, applies.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBackOfSellArticles_TrBackOfBuys_TrBackOfBuysId",
                table: "TrBackOfSellArticles",
                column: "TrBackOfBuysId",
                principalTable: "TrBackOfBuys",
                principalColumn: "Id");
        }
    }
}
