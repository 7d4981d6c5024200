/*
 * Switches the two indexes on TrSellFactorMarketers, over MarketerGroupId and MarketerId, between
 * unique and non-unique. Up recreates them without a uniqueness rule, so several rows may share a
 * marketer or marketer group, and Down restores the unique versions. Each index is dropped before
 * it is recreated because the new index reuses the same name.
 */
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220510131041_marketerRelationBug")]
    public partial class marketerRelationBug : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_TrSellFactorMarketers_MarketerGroupId",
                table: "TrSellFactorMarketers");

            migrationBuilder.DropIndex(
                name: "IX_TrSellFactorMarketers_MarketerId",
                table: "TrSellFactorMarketers");

            // Without unique, two rows that both have MarketerGroupId 5 are now allowed, while
            // lookups by that column stay indexed.
            migrationBuilder.CreateIndex(
                name: "IX_TrSellFactorMarketers_MarketerGroupId",
                table: "TrSellFactorMarketers",
                column: "MarketerGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_TrSellFactorMarketers_MarketerId",
                table: "TrSellFactorMarketers",
                column: "MarketerId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_TrSellFactorMarketers_MarketerGroupId",
                table: "TrSellFactorMarketers");

            migrationBuilder.DropIndex(
                name: "IX_TrSellFactorMarketers_MarketerId",
                table: "TrSellFactorMarketers");

            // Creating a unique index fails if rows added after Up share a MarketerGroupId or
            // MarketerId, so such duplicates must be removed before rolling back.
            migrationBuilder.CreateIndex(
                name: "IX_TrSellFactorMarketers_MarketerGroupId",
                table: "TrSellFactorMarketers",
                column: "MarketerGroupId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_TrSellFactorMarketers_MarketerId",
                table: "TrSellFactorMarketers",
                column: "MarketerId",
                unique: true);
        }
    }
}
