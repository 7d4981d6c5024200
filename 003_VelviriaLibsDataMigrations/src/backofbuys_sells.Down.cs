/*
 * Reverts a schema change on the buy and sell return tables and on AccDocReferences, bringing back
 * their earlier shape. Down works in dependency order. It first drops foreign keys, then the
 * TrBackOfSellArticles table and indexes, then columns. Next it renames columns back, and last it
 * re-adds the article id columns with their indexes and foreign keys. Each step relies on earlier
 * steps having removed the constraints and indexes that use the affected columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    public partial class backofbuys_sells : Migration
    {
        /// <summary>
        /// EF Core calls this when rolling the database back past this migration, and the
        /// operations run in the order written.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Foreign keys come off first because the indexes and columns removed below back them,
            // and a column or index still used by a constraint cannot be dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_AccDocReferences_TrBackOfBuys_BackOfBuyId",
                table: "AccDocReferences");

            migrationBuilder.DropForeignKey(
                name: "FK_AccDocReferences_TrBackOfSells_BackOfSellId",
                table: "AccDocReferences");

            migrationBuilder.DropForeignKey(
                name: "FK_TrBackOfBuys_TrBuyFactorArticles_TrBuyFactorArticlesId",
                table: "TrBackOfBuys");

            migrationBuilder.DropForeignKey(
                name: "FK_TrBackOfBuys_TrBuyFactors_BuyFactorId",
                table: "TrBackOfBuys");

            migrationBuilder.DropForeignKey(
                name: "FK_TrBackOfSells_TrSellFactorArticles_TrSellFactorArticlesId",
                table: "TrBackOfSells");

            migrationBuilder.DropForeignKey(
                name: "FK_TrBackOfSells_TrSellFactors_SellFactorId",
                table: "TrBackOfSells");

            // Dropping TrBackOfSellArticles discards any rows it holds, and nothing later in this
            // method recreates it.
            migrationBuilder.DropTable(
                name: "TrBackOfSellArticles");

            // Indexes on columns that are about to be dropped or renamed are removed before those
            // columns change.
            migrationBuilder.DropIndex(
                name: "IX_TrBackOfSells_SellFactorId",
                table: "TrBackOfSells");

            migrationBuilder.DropIndex(
                name: "IX_TrBackOfSells_TrSellFactorArticlesId",
                table: "TrBackOfSells");

            migrationBuilder.DropIndex(
                name: "IX_TrBackOfBuys_BuyFactorId",
                table: "TrBackOfBuys");

            migrationBuilder.DropIndex(
                name: "IX_TrBackOfBuys_TrBuyFactorArticlesId",
                table: "TrBackOfBuys");

            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_BackOfBuyId",
                table: "AccDocReferences");

            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_BackOfSellId",
                table: "AccDocReferences");

            // The BuyFactorId and PaymentId indexes are dropped here and then recreated further
            // down under the same names and columns.
            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_BuyFactorId",
                table: "AccDocReferences");

            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_PaymentId",
                table: "AccDocReferences");

            // Dropping these columns deletes their stored values, and Time is removed from four
            // tables, including ExReceives and ExPayments.
            migrationBuilder.DropColumn(
                name: "Cost",
                table: "TrBackOfSells");

            migrationBuilder.DropColumn(
                name: "Time",
                table: "TrBackOfSells");

            migrationBuilder.DropColumn(
                name: "TrSellFactorArticlesId",
                table: "TrBackOfSells");

            migrationBuilder.DropColumn(
                name: "Cost",
                table: "TrBackOfBuys");

            migrationBuilder.DropColumn(
                name: "IsWholeBack",
                table: "TrBackOfBuys");

            migrationBuilder.DropColumn(
                name: "Time",
                table: "TrBackOfBuys");

            migrationBuilder.DropColumn(
                name: "TrBuyFactorArticlesId",
                table: "TrBackOfBuys");

            migrationBuilder.DropColumn(
                name: "Time",
                table: "ExReceives");

            migrationBuilder.DropColumn(
                name: "Time",
                table: "ExPayments");

            // RenameColumn keeps each column's data and type, so renamed columns keep their
            // current values under the old names; for example, a Discount value of 5 stays 5 in
            // the column now called Price.
            migrationBuilder.RenameColumn(
                name: "SellFactorId",
                table: "TrBackOfSells",
                newName: "UId");

            migrationBuilder.RenameColumn(
                name: "Extra",
                table: "TrBackOfSells",
                newName: "Quantity");

            migrationBuilder.RenameColumn(
                name: "Discount",
                table: "TrBackOfSells",
                newName: "Price");

            migrationBuilder.RenameColumn(
                name: "Extra",
                table: "TrBackOfBuys",
                newName: "Quantity");

            migrationBuilder.RenameColumn(
                name: "Discount",
                table: "TrBackOfBuys",
                newName: "Price");

            migrationBuilder.RenameColumn(
                name: "BuyFactorId",
                table: "TrBackOfBuys",
                newName: "UId");

            // These AccDocReferences id columns are renamed but get no index or foreign key back
            // in this method.
            migrationBuilder.RenameColumn(
                name: "BackOfSellId",
                table: "AccDocReferences",
                newName: "BackOfSellFactorId");

            migrationBuilder.RenameColumn(
                name: "BackOfBuyId",
                table: "AccDocReferences",
                newName: "BackOfBuyFactorId");

            // The column is non-nullable with default 0, so every existing row gets 0 as its
            // article id.
            migrationBuilder.AddColumn<int>(
                name: "SellFactorArticleId",
                table: "TrBackOfSells",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "BuyFactorArticleId",
                table: "TrBackOfBuys",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // These indexes are built before the foreign keys below, which use the same columns.
            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfSells_SellFactorArticleId",
                table: "TrBackOfSells",
                column: "SellFactorArticleId");

            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfBuys_BuyFactorArticleId",
                table: "TrBackOfBuys",
                column: "BuyFactorArticleId");

            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_BuyFactorId",
                table: "AccDocReferences",
                column: "BuyFactorId");

            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_PaymentId",
                table: "AccDocReferences",
                column: "PaymentId");

            // With Restrict, deleting a referenced article row is refused while a return row still
            // points at it. Existing rows hold 0 from the column added above, so creating this key
            // needs either a principal row with Id 0 or no rows in TrBackOfBuys.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBackOfBuys_TrBuyFactorArticles_BuyFactorArticleId",
                table: "TrBackOfBuys",
                column: "BuyFactorArticleId",
                principalTable: "TrBuyFactorArticles",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // The same rules apply here to TrBackOfSells: existing rows hold 0 for
            // SellFactorArticleId, so TrSellFactorArticles needs a row with Id 0 unless the table
            // is empty.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBackOfSells_TrSellFactorArticles_SellFactorArticleId",
                table: "TrBackOfSells",
                column: "SellFactorArticleId",
                principalTable: "TrSellFactorArticles",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
