/*
 * Schema migration for EF Core against SQL Server, tied to DatabaseContext. Up adds a whole-back
 * flag to TrBackOfSells and creates TrBackOfSellMarketers, which links a back-of-sell row to a
 * marketer group and a marketer. Down removes both changes in reverse order, returning the schema
 * to its prior state.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220615063910_backofsell_marketer")]
    public partial class backofsell_marketer : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable on a table that may already hold rows, so the default of
            // false is written into every existing row.
            migrationBuilder.AddColumn<bool>(
                name: "IsWholeBack",
                table: "TrBackOfSells",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // The Identity annotation "1, 1" makes SQL Server generate Id, starting at 1 and
            // stepping by 1.
            migrationBuilder.CreateTable(
                name: "TrBackOfSellMarketers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    BackOfSellId = table.Column<int>(type: "int", nullable: false),
                    MarketerGroupId = table.Column<int>(type: "int", nullable: false),
                    MarketerId = table.Column<int>(type: "int", nullable: false),
                    Percent = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TrBackOfSellMarketers", x => x.Id);
                    // All three foreign keys use Restrict, so deleting a referenced back-of-sell,
                    // marketer group or marketer fails while a row here still points to it.
                    table.ForeignKey(
                        name: "FK_TrBackOfSellMarketers_TrBackOfSells_BackOfSellId",
                        column: x => x.BackOfSellId,
                        principalTable: "TrBackOfSells",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_TrBackOfSellMarketers_TrMarketerGroups_MarketerGroupId",
                        column: x => x.MarketerGroupId,
                        principalTable: "TrMarketerGroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_TrBackOfSellMarketers_TrMarketers_MarketerId",
                        column: x => x.MarketerId,
                        principalTable: "TrMarketers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // The unique index lets each back-of-sell appear at most once here: a second insert
            // with BackOfSellId 5 is rejected if 5 already exists.
            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfSellMarketers_BackOfSellId",
                table: "TrBackOfSellMarketers",
                column: "BackOfSellId",
                unique: true);

            // These two indexes are non-unique, so one group or marketer can be linked to many
            // back-of-sells.
            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfSellMarketers_MarketerGroupId",
                table: "TrBackOfSellMarketers",
                column: "MarketerGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfSellMarketers_MarketerId",
                table: "TrBackOfSellMarketers",
                column: "MarketerId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The table goes first, mirroring Up in reverse, before the column added to
            // TrBackOfSells is dropped.
            migrationBuilder.DropTable(
                name: "TrBackOfSellMarketers");

            migrationBuilder.DropColumn(
                name: "IsWholeBack",
                table: "TrBackOfSells");
        }
    }
}
