/*
 * Reverts the payment schema in Down by removing the foreign keys on AccDocReferences and
 * ExCheques, dropping the ExPaymentArticles and ExPayments tables, and then dropping the indexes
 * and columns that those keys used.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class payment : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Foreign keys are dropped first, because a constraint still pointing at ExPayments or
            // at BankId could block the table and column drops below.
            migrationBuilder.DropForeignKey(
                name: "FK_AccDocReferences_ExPayments_PaymentId",
                table: "AccDocReferences");

            migrationBuilder.DropForeignKey(
                name: "FK_ExCheques_ExBanks_BankId",
                table: "ExCheques");

            migrationBuilder.DropTable(
                name: "ExPaymentArticles");

            migrationBuilder.DropTable(
                name: "ExPayments");

            // Each index is dropped before the column it covers, so no index still depends on
            // BankId or PaymentId when DropColumn runs.
            migrationBuilder.DropIndex(
                name: "IX_ExCheques_BankId",
                table: "ExCheques");

            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_PaymentId",
                table: "AccDocReferences");

            migrationBuilder.DropColumn(
                name: "BankId",
                table: "ExCheques");

            migrationBuilder.DropColumn(
                name: "IsOurs",
                table: "ExCheques");

            migrationBuilder.DropColumn(
                name: "PaymentId",
                table: "AccDocReferences");
        }
    }
}
