/*
 * Schema migration that adds two required boolean flags to TrSellFactors, and an optional AccDocs
 * reference plus a user name to TrCashierDailyReports. Up adds the columns, indexes the new
 * reference column and then constrains it with a foreign key. Down undoes these steps in reverse
 * dependency order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20221231072605_pos_uid_report")]
    public partial class pos_uid_report : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows get false here, because a non-nullable column needs a value for rows
            // already in the table.
            migrationBuilder.AddColumn<bool>(
                name: "IsPersonel",
                table: "TrSellFactors",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IsQuest",
                table: "TrSellFactors",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // This column is nullable, so existing report rows stay valid without any AccDocs
            // link.
            migrationBuilder.AddColumn<int>(
                name: "PosDocId",
                table: "TrCashierDailyReports",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "UserName",
                table: "TrCashierDailyReports",
                type: "nvarchar(max)",
                nullable: true);

            // The index is created before the foreign key so that lookups by PosDocId and
            // constraint checks can use it.
            migrationBuilder.CreateIndex(
                name: "IX_TrCashierDailyReports_PosDocId",
                table: "TrCashierDailyReports",
                column: "PosDocId");

            // With Restrict, deleting an AccDocs row that a report still references fails instead
            // of cascading or clearing PosDocId.
            migrationBuilder.AddForeignKey(
                name: "FK_TrCashierDailyReports_AccDocs_PosDocId",
                table: "TrCashierDailyReports",
                column: "PosDocId",
                principalTable: "AccDocs",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint and then the index are removed first, because PosDocId cannot be
            // dropped while they depend on it.
            migrationBuilder.DropForeignKey(
                name: "FK_TrCashierDailyReports_AccDocs_PosDocId",
                table: "TrCashierDailyReports");

            migrationBuilder.DropIndex(
                name: "IX_TrCashierDailyReports_PosDocId",
                table: "TrCashierDailyReports");

            // Dropping these columns discards their stored values, so rolling back and reapplying
            // resets the flags to false.
            migrationBuilder.DropColumn(
                name: "IsPersonel",
                table: "TrSellFactors");

            migrationBuilder.DropColumn(
                name: "IsQuest",
                table: "TrSellFactors");

            migrationBuilder.DropColumn(
                name: "PosDocId",
                table: "TrCashierDailyReports");

            migrationBuilder.DropColumn(
                name: "UserName",
                table: "TrCashierDailyReports");
        }
    }
}
