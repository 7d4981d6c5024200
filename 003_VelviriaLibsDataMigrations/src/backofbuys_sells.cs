/*
 * An Entity Framework Core migration whose Up step turns TrBackOfBuys and TrBackOfSells return
 * rows from per-article records into records tied to whole buy and sell factors. It also adds cost
 * and time columns, and moves per-article return detail into a new TrBackOfSellArticles table. The
 * steps run in a fixed order. Old foreign keys and indexes go first, then columns are dropped,
 * renamed and added, then the new table is created. Indexes come next and foreign keys last,
 * because each constraint needs its column and principal table to exist already.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220613134222_backofbuys_sells")]
    public partial class backofbuys_sells : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both foreign keys on the old article columns are dropped first, because SQL Server
            // will not drop a column while a constraint still references it.
            migrationBuilder.DropForeignKey(
                name: "FK_TrBackOfBuys_TrBuyFactorArticles_BuyFactorArticleId",
                table: "TrBackOfBuys");

            migrationBuilder.DropForeignKey(
                name: "FK_TrBackOfSells_TrSellFactorArticles_SellFactorArticleId",
                table: "TrBackOfSells");

            // Indexes on the article columns must also go before those columns are dropped, since
            // SQL Server will not drop a column an index depends on.
            migrationBuilder.DropIndex(
                name: "IX_TrBackOfSells_SellFactorArticleId",
                table: "TrBackOfSells");

            migrationBuilder.DropIndex(
                name: "IX_TrBackOfBuys_BuyFactorArticleId",
                table: "TrBackOfBuys");

            // These two AccDocReferences indexes are rebuilt further down under the same names as
            // unique indexes filtered to non-null values. Their columns stay in place.
            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_BuyFactorId",
                table: "AccDocReferences");

            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_PaymentId",
                table: "AccDocReferences");

            // Dropping the column discards each row's link to a sell factor article. The
            // replacement column TrSellFactorArticlesId is added later as nullable, so existing
            // rows get NULL there.
            migrationBuilder.DropColumn(
                name: "SellFactorArticleId",
                table: "TrBackOfSells");

            migrationBuilder.DropColumn(
                name: "BuyFactorArticleId",
                table: "TrBackOfBuys");

            // A rename keeps stored values, so existing UId values become SellFactorId. Each one
            // must match an Id in TrSellFactors, or the foreign key added at the end will fail.
            migrationBuilder.RenameColumn(
                name: "UId",
                table: "TrBackOfSells",
                newName: "SellFactorId");

            // Renaming keeps the data, so existing rows' former Quantity values now sit in Extra
            // and their former Price values in Discount.
            migrationBuilder.RenameColumn(
                name: "Quantity",
                table: "TrBackOfSells",
                newName: "Extra");

            migrationBuilder.RenameColumn(
                name: "Price",
                table: "TrBackOfSells",
                newName: "Discount");

            migrationBuilder.RenameColumn(
                name: "UId",
                table: "TrBackOfBuys",
                newName: "BuyFactorId");

            migrationBuilder.RenameColumn(
                name: "Quantity",
                table: "TrBackOfBuys",
                newName: "Extra");

            migrationBuilder.RenameColumn(
                name: "Price",
                table: "TrBackOfBuys",
                newName: "Discount");

            // The renamed AccDocReferences columns get a unique filtered index and a foreign key
            // later on. Existing non-null values must therefore be distinct and present as an Id
            // in the return tables.
            migrationBuilder.RenameColumn(
                name: "BackOfSellFactorId",
                table: "AccDocReferences",
                newName: "BackOfSellId");

            migrationBuilder.RenameColumn(
                name: "BackOfBuyFactorId",
                table: "AccDocReferences",
                newName: "BackOfBuyId");

            // A non-null column added to a table that already has rows needs a default, so every
            // existing return row gets a Cost of 0.00 in DECIMAL(18,2).
            migrationBuilder.AddColumn<decimal>(
                name: "Cost",
                table: "TrBackOfSells",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0.0m);

            // Existing rows get a Time of 00:00:00, the value built by the all-zero TimeSpan.
            migrationBuilder.AddColumn<TimeSpan>(
                name: "Time",
                table: "TrBackOfSells",
                type: "time",
                nullable: false,
                defaultValue: new TimeSpan(0, 0, 0, 0, 0));

            // Because this column is nullable it needs no default, and every existing row starts
            // with NULL.
            migrationBuilder.AddColumn<int>(
                name: "TrSellFactorArticlesId",
                table: "TrBackOfSells",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<decimal>(
                name: "Cost",
                table: "TrBackOfBuys",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0.0m);

            // Existing buy returns get IsWholeBack set to false (bit 0).
            migrationBuilder.AddColumn<bool>(
                name: "IsWholeBack",
                table: "TrBackOfBuys",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<TimeSpan>(
                name: "Time",
                table: "TrBackOfBuys",
                type: "time",
                nullable: false,
                defaultValue: new TimeSpan(0, 0, 0, 0, 0));

            migrationBuilder.AddColumn<int>(
                name: "TrBuyFactorArticlesId",
                table: "TrBackOfBuys",
                type: "int",
                nullable: true);

            // ExReceives and ExPayments also get a non-null Time column, with existing rows set to
            // 00:00:00.
            migrationBuilder.AddColumn<TimeSpan>(
                name: "Time",
                table: "ExReceives",
                type: "time",
                nullable: false,
                defaultValue: new TimeSpan(0, 0, 0, 0, 0));

            migrationBuilder.AddColumn<TimeSpan>(
                name: "Time",
                table: "ExPayments",
                type: "time",
                nullable: false,
                defaultValue: new TimeSpan(0, 0, 0, 0, 0));

            // The new table starts empty. Its Id is an identity column that starts at 1 and steps
            // by 1. BackOfSellId and TrBackOfBuysId are required, while SellFactorArticleId is
            // optional.
            migrationBuilder.CreateTable(
                name: "TrBackOfSellArticles",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    BackOfSellId = table.Column<int>(type: "int", nullable: false),
                    TrBackOfBuysId = table.Column<int>(type: "int", nullable: false),
                    Quantity = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    Price = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    Cost = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    Discount = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    Extra = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    Tax = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    Total = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    SellFactorArticleId = table.Column<int>(type: "int", nullable: true),
                    Deleted = table.Column<bool>(type: "bit", nullable: false)
                },  
                constraints: table =>
                {
                    // The identity Id is the primary key.
                    table.PrimaryKey("PK_TrBackOfSellArticles", x => x.Id);
                    // Restrict means deleting a TrBackOfBuys row that an article row still
                    // references fails instead of cascading.
                    table.ForeignKey(
                        name: "FK_TrBackOfSellArticles_TrBackOfBuys_TrBackOfBuysId",
                        column: x => x.TrBackOfBuysId,
                        principalTable: "TrBackOfBuys",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_TrBackOfSellArticles_TrBackOfSells_BackOfSellId",
                        column: x => x.BackOfSellId,
                        principalTable: "TrBackOfSells",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // SellFactorArticleId is nullable, and rows holding NULL there are not checked
                    // against TrSellFactorArticles.
                    table.ForeignKey(
                        name: "FK_TrBackOfSellArticles_TrSellFactorArticles_SellFactorArticleId",
                        column: x => x.SellFactorArticleId,
                        principalTable: "TrSellFactorArticles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Indexes on the new foreign key columns are built before the foreign keys themselves
            // are added at the end.
            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfSells_SellFactorId",
                table: "TrBackOfSells",
                column: "SellFactorId");

            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfSells_TrSellFactorArticlesId",
                table: "TrBackOfSells",
                column: "TrSellFactorArticlesId");

            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfBuys_BuyFactorId",
                table: "TrBackOfBuys",
                column: "BuyFactorId");

            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfBuys_TrBuyFactorArticlesId",
                table: "TrBackOfBuys",
                column: "TrBuyFactorArticlesId");

            // Under the filtered unique index, any number of rows may hold NULL, but each non-null
            // BackOfBuyId may appear in only one row. For example, two rows with NULL are
            // accepted, but two rows with BackOfBuyId 5 make index creation fail.
            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_BackOfBuyId",
                table: "AccDocReferences",
                column: "BackOfBuyId",
                unique: true,
                filter: "[BackOfBuyId] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_BackOfSellId",
                table: "AccDocReferences",
                column: "BackOfSellId",
                unique: true,
                filter: "[BackOfSellId] IS NOT NULL");

            // This rebuilds the dropped BuyFactorId index with the same rule: any number of NULLs,
            // but each non-null value appears at most once.
            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_BuyFactorId",
                table: "AccDocReferences",
                column: "BuyFactorId",
                unique: true,
                filter: "[BuyFactorId] IS NOT NULL");

            // PaymentId follows the same rule, so creation fails if existing rows repeat a
            // non-null PaymentId.
            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_PaymentId",
                table: "AccDocReferences",
                column: "PaymentId",
                unique: true,
                filter: "[PaymentId] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfSellArticles_BackOfSellId",
                table: "TrBackOfSellArticles",
                column: "BackOfSellId");

            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfSellArticles_SellFactorArticleId",
                table: "TrBackOfSellArticles",
                column: "SellFactorArticleId");

            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfSellArticles_TrBackOfBuysId",
                table: "TrBackOfSellArticles",
                column: "TrBackOfBuysId");

            // No onDelete is given here, so EF Core's AddForeignKey default of NoAction applies.
            // Deleting a TrBackOfBuys row that is still referenced fails.
            migrationBuilder.AddForeignKey(
                name: "FK_AccDocReferences_TrBackOfBuys_BackOfBuyId",
                table: "AccDocReferences",
                column: "BackOfBuyId",
                principalTable: "TrBackOfBuys",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_AccDocReferences_TrBackOfSells_BackOfSellId",
                table: "AccDocReferences",
                column: "BackOfSellId",
                principalTable: "TrBackOfSells",
                principalColumn: "Id");

            // The new nullable article link columns get Restrict keys. Existing rows hold NULL in
            // them and so pass the check.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBackOfBuys_TrBuyFactorArticles_TrBuyFactorArticlesId",
                table: "TrBackOfBuys",
                column: "TrBuyFactorArticlesId",
                principalTable: "TrBuyFactorArticles",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // This check covers the values carried over from the old UId column. Any BuyFactorId
            // with no matching TrBuyFactors.Id makes this statement fail.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBackOfBuys_TrBuyFactors_BuyFactorId",
                table: "TrBackOfBuys",
                column: "BuyFactorId",
                principalTable: "TrBuyFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_TrBackOfSells_TrSellFactorArticles_TrSellFactorArticlesId",
                table: "TrBackOfSells",
                column: "TrSellFactorArticlesId",
                principalTable: "TrSellFactorArticles",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Existing SellFactorId values must match TrSellFactors.Id. Restrict then blocks
            // deleting a sell factor that still has returns.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBackOfSells_TrSellFactors_SellFactorId",
                table: "TrBackOfSells",
                column: "SellFactorId",
                principalTable: "TrSellFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
