/*
 * Replaces the two nullable seller columns on ArgOffsets, SellerId1 and SellerIdId, each with its
 * own index and foreign key to FloatItems, with one required SellerId column that has one index
 * and one restrict foreign key. Up removes the old keys and indexes, adds the new column, copies
 * each row's seller into it with raw SQL, then drops the old columns and builds the new index and
 * key. Down restores the old schema but not the data. Step order matters in both directions,
 * because a column cannot be dropped while an index or key still uses it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240613081526_argon_offset_bug")]
    public partial class argon_offset_bug : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Keys and indexes on the old columns go first, because SQL Server refuses to drop a
            // column that an index or foreign key still references.
            migrationBuilder.DropForeignKey(
                name: "FK_ArgOffsets_FloatItems_SellerId1",
                table: "ArgOffsets");

            migrationBuilder.DropForeignKey(
                name: "FK_ArgOffsets_FloatItems_SellerIdId",
                table: "ArgOffsets");

            migrationBuilder.DropIndex(
                name: "IX_ArgOffsets_SellerId1",
                table: "ArgOffsets");

            migrationBuilder.DropIndex(
                name: "IX_ArgOffsets_SellerIdId",
                table: "ArgOffsets");

            // SellerId is added while the old columns still stand, so each existing row takes
            // its seller from them instead of the column default 0.
            migrationBuilder.AddColumn<int>(
                name: "SellerId",
                table: "ArgOffsets",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // SellerIdId wins over SellerId1. If SellerIdId is 7 and SellerId1 is 3, the row gets
            // 7. If SellerIdId is null and SellerId1 is 3, it gets 3. If both are null, it keeps
            // 0.
            migrationBuilder.Sql("UPDATE ArgOffsets SET SellerId = COALESCE(SellerIdId, SellerId1, 0)");

            // The old columns are dropped only after the update above has read them.
            migrationBuilder.DropColumn(
                name: "SellerId1",
                table: "ArgOffsets");

            migrationBuilder.DropColumn(
                name: "SellerIdId",
                table: "ArgOffsets");

            migrationBuilder.CreateIndex(
                name: "IX_ArgOffsets_SellerId",
                table: "ArgOffsets",
                column: "SellerId");

            // SQL Server checks the existing rows when the key is added, so a row that had no
            // seller in either old column (and kept 0) makes this step fail.
            migrationBuilder.AddForeignKey(
                name: "FK_ArgOffsets_FloatItems_SellerId",
                table: "ArgOffsets",
                column: "SellerId",
                principalTable: "FloatItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The new key and index are dropped before their column, for the same reason as in Up.
            migrationBuilder.DropForeignKey(
                name: "FK_ArgOffsets_FloatItems_SellerId",
                table: "ArgOffsets");

            migrationBuilder.DropIndex(
                name: "IX_ArgOffsets_SellerId",
                table: "ArgOffsets");

            // Dropping SellerId discards every seller value, and the columns added below start
            // null in every row, so Up then Down loses the links.
            migrationBuilder.DropColumn(
                name: "SellerId",
                table: "ArgOffsets");

            migrationBuilder.AddColumn<int>(
                name: "SellerId1",
                table: "ArgOffsets",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "SellerIdId",
                table: "ArgOffsets",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_ArgOffsets_SellerId1",
                table: "ArgOffsets",
                column: "SellerId1");

            migrationBuilder.CreateIndex(
                name: "IX_ArgOffsets_SellerIdId",
                table: "ArgOffsets",
                column: "SellerIdId");

            // Restoring the keys succeeds even though the columns are empty, because SQL Server
            // does not check null foreign key values.
            migrationBuilder.AddForeignKey(
                name: "FK_ArgOffsets_FloatItems_SellerId1",
                table: "ArgOffsets",
                column: "SellerId1",
                principalTable: "FloatItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ArgOffsets_FloatItems_SellerIdId",
                table: "ArgOffsets",
                column: "SellerIdId",
                principalTable: "FloatItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
