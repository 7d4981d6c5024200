/*
 * Widens twelve non-null decimal columns across five tables from DECIMAL(18,13) to DECIMAL(24,10)
 * through Entity Framework Core migration operations, and reverses the change column by column on
 * rollback. Up and Down alter the same columns in the same order with the two types swapped, so
 * the migration can be applied and undone. Each call passes the old store type as well as the new
 * one so the provider can generate the matching ALTER statement. The columns have no dependency on
 * one another, so their order does not matter.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240615101945_fix_decimal_precisions")]
    public partial class fix_decimal_precisions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // With precision 18 and scale 13 a value has 18 - 13 = 5 digits before the point, so
            // the largest is 99999.9999999999999. DECIMAL(24,10) allows 14 integer digits but only
            // 10 fractional ones. A stored 1.0000000000001 has 13 fractional digits and cannot
            // keep its last three after this change.
            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "TrSellFactorArticles",
                type: "DECIMAL(24,10)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,13)");

            // Mirrors the sell-side Quantity change. Both article tables end up with the same
            // type, so quantities copied between them keep the same range.
            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "TrBuyFactorArticles",
                type: "DECIMAL(24,10)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,13)");

            // Commission and Amount in ArgonCommissions move together. A value derived from one of
            // them can then always be stored in the other without a scale mismatch.
            migrationBuilder.AlterColumn<decimal>(
                name: "Commission",
                table: "ArgonCommissions",
                type: "DECIMAL(24,10)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,13)");

            migrationBuilder.AlterColumn<decimal>(
                name: "Amount",
                table: "ArgonCommissions",
                type: "DECIMAL(24,10)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,13)");

            // The five decimal columns of ArgonCommissionFills are altered one call each. The two
            // referral commission columns keep the spelling "Referal", which must match the
            // existing column names exactly or the ALTER targets a missing column.
            migrationBuilder.AlterColumn<decimal>(
                name: "SellerReferalCommission",
                table: "ArgonCommissionFills",
                type: "DECIMAL(24,10)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,13)");

            migrationBuilder.AlterColumn<decimal>(
                name: "SellerCommission",
                table: "ArgonCommissionFills",
                type: "DECIMAL(24,10)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,13)");

            migrationBuilder.AlterColumn<decimal>(
                name: "BuyerReferalCommission",
                table: "ArgonCommissionFills",
                type: "DECIMAL(24,10)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,13)");

            migrationBuilder.AlterColumn<decimal>(
                name: "BuyerCommission",
                table: "ArgonCommissionFills",
                type: "DECIMAL(24,10)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,13)");

            // Amount here gets the same (24,10) type as the commission columns in this table and
            // as the Amount columns in ArgonCommissions and ArgOffsets.
            migrationBuilder.AlterColumn<decimal>(
                name: "Amount",
                table: "ArgonCommissionFills",
                type: "DECIMAL(24,10)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,13)");

            // ArgOffsets carries its own Seller and Buyer commission columns plus an Amount, all
            // changed like those in ArgonCommissionFills.
            migrationBuilder.AlterColumn<decimal>(
                name: "SellerCommission",
                table: "ArgOffsets",
                type: "DECIMAL(24,10)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,13)");

            migrationBuilder.AlterColumn<decimal>(
                name: "BuyerCommission",
                table: "ArgOffsets",
                type: "DECIMAL(24,10)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,13)");

            // After this call every column altered here shares DECIMAL(24,10). Any model
            // configuration that maps them must declare the same type, or the next generated
            // migration will try to alter them again.
            migrationBuilder.AlterColumn<decimal>(
                name: "Amount",
                table: "ArgOffsets",
                type: "DECIMAL(24,10)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,13)");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rollback narrows the integer part from 14 digits back to 5. A stored Quantity such
            // as 250000.5 has 6 integer digits and does not fit DECIMAL(18,13), so the ALTER can
            // fail or the value may not survive. Such rows need handling before this runs.
            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "TrSellFactorArticles",
                type: "DECIMAL(18,13)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(24,10)");

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "TrBuyFactorArticles",
                type: "DECIMAL(18,13)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(24,10)");

            // The same five-digit integer limit applies to commissions and amounts restored here,
            // so large Amount values are the most likely to block the rollback.
            migrationBuilder.AlterColumn<decimal>(
                name: "Commission",
                table: "ArgonCommissions",
                type: "DECIMAL(18,13)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(24,10)");

            migrationBuilder.AlterColumn<decimal>(
                name: "Amount",
                table: "ArgonCommissions",
                type: "DECIMAL(18,13)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(24,10)");

            // Restores scale 13, but digits dropped by Up beyond the tenth decimal place are not
            // recovered. The values come back padded with zeros.
            migrationBuilder.AlterColumn<decimal>(
                name: "SellerReferalCommission",
                table: "ArgonCommissionFills",
                type: "DECIMAL(18,13)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(24,10)");

            migrationBuilder.AlterColumn<decimal>(
                name: "SellerCommission",
                table: "ArgonCommissionFills",
                type: "DECIMAL(18,13)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(24,10)");

            migrationBuilder.AlterColumn<decimal>(
                name: "BuyerReferalCommission",
                table: "ArgonCommissionFills",
                type: "DECIMAL(18,13)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(24,10)");

            migrationBuilder.AlterColumn<decimal>(
                name: "BuyerCommission",
                table: "ArgonCommissionFills",
                type: "DECIMAL(18,13)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(24,10)");

            migrationBuilder.AlterColumn<decimal>(
                name: "Amount",
                table: "ArgonCommissionFills",
                type: "DECIMAL(18,13)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(24,10)");

            // ArgOffsets is narrowed last in the same order as in Up. Reordering the calls would
            // not change the result, because each one touches a single column.
            migrationBuilder.AlterColumn<decimal>(
                name: "SellerCommission",
                table: "ArgOffsets",
                type: "DECIMAL(18,13)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(24,10)");

            migrationBuilder.AlterColumn<decimal>(
                name: "BuyerCommission",
                table: "ArgOffsets",
                type: "DECIMAL(18,13)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(24,10)");

            // Completes the rollback, returning all twelve columns to DECIMAL(18,13) and nullable
            // false, as they were before Up.
            migrationBuilder.AlterColumn<decimal>(
                name: "Amount",
                table: "ArgOffsets",
                type: "DECIMAL(18,13)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(24,10)");
        }
    }
}
