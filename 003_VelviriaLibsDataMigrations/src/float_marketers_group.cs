/*
 * Adds a required MarketerGroupId column to TrFloatMarketers that links each row to a
 * TrMarketerGroups row, with an index and a cascading foreign key on it. Down removes the three in
 * reverse order.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20221028081756_float_marketers_group")]
    public partial class float_marketers_group : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows are filled with 0. The foreign key added below can only be created if
            // every such value matches an Id in TrMarketerGroups.
            migrationBuilder.AddColumn<int>(
                name: "MarketerGroupId",
                table: "TrFloatMarketers",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.CreateIndex(
                name: "IX_TrFloatMarketers_MarketerGroupId",
                table: "TrFloatMarketers",
                column: "MarketerGroupId");

            // Cascade means deleting a marketer group also deletes every TrFloatMarketers row that
            // points to it.
            migrationBuilder.AddForeignKey(
                name: "FK_TrFloatMarketers_TrMarketerGroups_MarketerGroupId",
                table: "TrFloatMarketers",
                column: "MarketerGroupId",
                principalTable: "TrMarketerGroups",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint is dropped first because the column it references cannot be removed
            // while the constraint still exists.
            migrationBuilder.DropForeignKey(
                name: "FK_TrFloatMarketers_TrMarketerGroups_MarketerGroupId",
                table: "TrFloatMarketers");

            migrationBuilder.DropIndex(
                name: "IX_TrFloatMarketers_MarketerGroupId",
                table: "TrFloatMarketers");

            migrationBuilder.DropColumn(
                name: "MarketerGroupId",
                table: "TrFloatMarketers");
        }
    }
}
