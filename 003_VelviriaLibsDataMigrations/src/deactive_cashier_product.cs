/*
 * Schema migration that adds a non-nullable DeactiveInCashier flag to TrProducts and makes the
 * ReceiveId and SellFactorId indexes on AccDocReferences unique while ignoring nulls. Up drops
 * both indexes, adds the column, then recreates the indexes under the same names with uniqueness
 * and a filter. Down reverses this: it drops the unique indexes and the column, then restores
 * plain non-unique indexes.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220519124128_deactive_cashier_product")]
    public partial class deactive_cashier_product : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both indexes are dropped here so they can be recreated below under the same names
            // with different options.
            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_ReceiveId",
                table: "AccDocReferences");

            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_SellFactorId",
                table: "AccDocReferences");

            // Existing rows receive false, because the column is non-nullable and needs a value in
            // every row.
            migrationBuilder.AddColumn<bool>(
                name: "DeactiveInCashier",
                table: "TrProducts",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // This creation fails if two rows share a non-null ReceiveId. The filter leaves rows
            // with a null ReceiveId out of the index, so any number of them may exist.
            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_ReceiveId",
                table: "AccDocReferences",
                column: "ReceiveId",
                unique: true,
                filter: "[ReceiveId] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_SellFactorId",
                table: "AccDocReferences",
                column: "SellFactorId",
                unique: true,
                filter: "[SellFactorId] IS NOT NULL");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_ReceiveId",
                table: "AccDocReferences");

            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_SellFactorId",
                table: "AccDocReferences");

            // Dropping the column discards any flag values set since Up ran.
            migrationBuilder.DropColumn(
                name: "DeactiveInCashier",
                table: "TrProducts");

            // Recreated without unique or filter, so duplicate and null values are indexed again.
            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_ReceiveId",
                table: "AccDocReferences",
                column: "ReceiveId");

            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_SellFactorId",
                table: "AccDocReferences",
                column: "SellFactorId");
        }
    }
}
