/*
 * Entity Framework Core migration that adds a nullable int ShobeAccountId column to
 * TrUserCashierSettings, indexes it, and ties it by foreign key to AccAccounts.Id. Down undoes
 * these steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220903114234_cashier_settings_missed")]
    public partial class cashier_settings_missed : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows need no value when the column is added.
            migrationBuilder.AddColumn<int>(
                name: "ShobeAccountId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_ShobeAccountId",
                table: "TrUserCashierSettings",
                column: "ShobeAccountId");

            // NoAction means deleting an AccAccounts row is neither cascaded nor nulled here, so
            // rows that still reference it block the delete.
            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_ShobeAccountId",
                table: "TrUserCashierSettings",
                column: "ShobeAccountId",
                principalTable: "AccAccounts",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint goes first because the column it uses cannot be dropped while the
            // constraint exists.
            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_ShobeAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_ShobeAccountId",
                table: "TrUserCashierSettings");

            // Any stored account links are lost when this column is dropped.
            migrationBuilder.DropColumn(
                name: "ShobeAccountId",
                table: "TrUserCashierSettings");
        }
    }
}
