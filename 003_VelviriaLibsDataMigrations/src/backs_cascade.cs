/*
 * Changes what happens to rows in TrBackOfSellArticles when a referenced row is deleted, by
 * dropping and re-creating its three foreign keys under the same names. Up sets BackOfSellId and
 * SellFactorArticleId to cascade and leaves TrBackOfBuysId with no delete action. Down re-creates
 * all three as Restrict.
 */
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations;

[DbContext(typeof(DatabaseContext))]
[Migration("20220615122941_backs_cascade")]
public partial class backs_cascade : Migration
{
    /// <summary>
    /// Each key must be dropped before it is added again, since the new one reuses the old name and
    /// adding it first would clash.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // MigrationBuilder has no call to change a key's delete action in place, so all three keys
        // are dropped and then rebuilt.
        migrationBuilder.DropForeignKey(name: "FK_TrBackOfSellArticles_TrBackOfBuys_TrBackOfBuysId", table: "TrBackOfSellArticles");

        migrationBuilder.DropForeignKey(name: "FK_TrBackOfSellArticles_TrBackOfSells_BackOfSellId", table: "TrBackOfSellArticles");

        migrationBuilder.DropForeignKey(name: "FK_TrBackOfSellArticles_TrSellFactorArticles_SellFactorArticleId", table: "TrBackOfSellArticles");

        // With no onDelete given, EF Core uses NoAction. Deleting a TrBackOfBuys row that is still
        // referenced fails rather than removing the article rows.
        migrationBuilder.AddForeignKey(name: "FK_TrBackOfSellArticles_TrBackOfBuys_TrBackOfBuysId", table: "TrBackOfSellArticles", column: "TrBackOfBuysId", principalTable: "TrBackOfBuys", principalColumn: "Id");

        // Deleting a TrBackOfSells row now also deletes its article rows.
        migrationBuilder.AddForeignKey(name: "FK_TrBackOfSellArticles_TrBackOfSells_BackOfSellId", table: "TrBackOfSellArticles", column: "BackOfSellId", principalTable: "TrBackOfSells", principalColumn: "Id", onDelete: ReferentialAction.Cascade);

        migrationBuilder.AddForeignKey(name: "FK_TrBackOfSellArticles_TrSellFactorArticles_SellFactorArticleId", table: "TrBackOfSellArticles", column: "SellFactorArticleId", principalTable: "TrSellFactorArticles", principalColumn: "Id", onDelete: ReferentialAction.Cascade);
    }

    /// <summary>
    /// Reverses Up in the same order: drop all three keys, then add them back.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropForeignKey(name: "FK_TrBackOfSellArticles_TrBackOfBuys_TrBackOfBuysId", table: "TrBackOfSellArticles");

        migrationBuilder.DropForeignKey(name: "FK_TrBackOfSellArticles_TrBackOfSells_BackOfSellId", table: "TrBackOfSellArticles");

        migrationBuilder.DropForeignKey(name: "FK_TrBackOfSellArticles_TrSellFactorArticles_SellFactorArticleId", table: "TrBackOfSellArticles");

        // Restrict blocks deleting a principal row while article rows still point to it, for each
        // of the three keys.
        migrationBuilder.AddForeignKey(name: "FK_TrBackOfSellArticles_TrBackOfBuys_TrBackOfBuysId", table: "TrBackOfSellArticles", column: "TrBackOfBuysId", principalTable: "TrBackOfBuys", principalColumn: "Id", onDelete: ReferentialAction.Restrict);

        migrationBuilder.AddForeignKey(name: "FK_TrBackOfSellArticles_TrBackOfSells_BackOfSellId", table: "TrBackOfSellArticles", column: "BackOfSellId", principalTable: "TrBackOfSells", principalColumn: "Id", onDelete: ReferentialAction.Restrict);

        migrationBuilder.AddForeignKey(name: "FK_TrBackOfSellArticles_TrSellFactorArticles_SellFactorArticleId", table: "TrBackOfSellArticles", column: "SellFactorArticleId", principalTable: "TrSellFactorArticles", principalColumn: "Id", onDelete: ReferentialAction.Restrict);
    }
}
