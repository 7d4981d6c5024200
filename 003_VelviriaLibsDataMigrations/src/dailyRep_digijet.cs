/*
 * Schema migration for the cashier daily reports and payment articles: Up adds three non-nullable
 * counter and sum columns to TrCashierDailyReports and makes PersonId and FloatGroupId on
 * ExPaymentArticles nullable, and Down reverses both. The two foreign keys on those columns are
 * dropped first and recreated last in each direction, so the nullability change runs while no
 * constraint is attached.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220720074325_dailyRep_digijet")]
    public partial class dailyRep_digijet : Migration
    {
        /// <summary>
        /// Steps run in order: drop the keys, add the columns, alter the key columns, then re-add
        /// the keys.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both keys are removed before their columns are altered and are recreated at the end
            // under the same names.
            migrationBuilder.DropForeignKey(
                name: "FK_ExPaymentArticles_FloatGroups_FloatGroupId",
                table: "ExPaymentArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_ExPaymentArticles_FloatItems_PersonId",
                table: "ExPaymentArticles");

            // Existing report rows receive the default, so every row already present gets 0
            // quantity and 0.00 sums.
            migrationBuilder.AddColumn<int>(
                name: "JetQnt",
                table: "TrCashierDailyReports",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<decimal>(
                name: "SumJet",
                table: "TrCashierDailyReports",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                name: "SumVitrin",
                table: "TrCashierDailyReports",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);

            // Only the null rule changes; the column stays int, so existing values keep their
            // contents.
            migrationBuilder.AlterColumn<int>(
                name: "PersonId",
                table: "ExPaymentArticles",
                type: "int",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "int");

            migrationBuilder.AlterColumn<int>(
                name: "FloatGroupId",
                table: "ExPaymentArticles",
                type: "int",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "int");

            // No onDelete is given, so the recreated keys use the builder's default of NoAction
            // instead of the Cascade that Down restores.
            migrationBuilder.AddForeignKey(
                name: "FK_ExPaymentArticles_FloatGroups_FloatGroupId",
                table: "ExPaymentArticles",
                column: "FloatGroupId",
                principalTable: "FloatGroups",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_ExPaymentArticles_FloatItems_PersonId",
                table: "ExPaymentArticles",
                column: "PersonId",
                principalTable: "FloatItems",
                principalColumn: "Id");
        }

        /// <summary>
        /// Mirrors Up in the same drop, change, re-add order, so the keys never exist while their
        /// columns are being altered.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_ExPaymentArticles_FloatGroups_FloatGroupId",
                table: "ExPaymentArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_ExPaymentArticles_FloatItems_PersonId",
                table: "ExPaymentArticles");

            // Dropping these columns discards any values written to them after Up ran.
            migrationBuilder.DropColumn(
                name: "JetQnt",
                table: "TrCashierDailyReports");

            migrationBuilder.DropColumn(
                name: "SumJet",
                table: "TrCashierDailyReports");

            migrationBuilder.DropColumn(
                name: "SumVitrin",
                table: "TrCashierDailyReports");

            // The column becomes non-nullable again with 0 as its default; re-adding the key
            // afterwards needs each stored value to match an Id in FloatItems.
            migrationBuilder.AlterColumn<int>(
                name: "PersonId",
                table: "ExPaymentArticles",
                type: "int",
                nullable: false,
                defaultValue: 0,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);

            migrationBuilder.AlterColumn<int>(
                name: "FloatGroupId",
                table: "ExPaymentArticles",
                type: "int",
                nullable: false,
                defaultValue: 0,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);

            // Restores cascading deletes, so deleting a FloatGroups row also deletes the
            // ExPaymentArticles rows that reference it.
            migrationBuilder.AddForeignKey(
                name: "FK_ExPaymentArticles_FloatGroups_FloatGroupId",
                table: "ExPaymentArticles",
                column: "FloatGroupId",
                principalTable: "FloatGroups",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_ExPaymentArticles_FloatItems_PersonId",
                table: "ExPaymentArticles",
                column: "PersonId",
                principalTable: "FloatItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
