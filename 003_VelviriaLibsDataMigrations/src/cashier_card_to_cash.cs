/*
 * Adds a non-nullable decimal CardToCash column to the TrCashierDailyReports table and removes it
 * again when the migration is reverted.
 */
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(DatabaseContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20221008090309_cashier_card_to_cash")]
    public partial class cashier_card_to_cash : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, the default of 0 fills it for rows that already
            // exist.
            migrationBuilder.AddColumn<decimal>(
                name: "CardToCash",
                table: "TrCashierDailyReports",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every value stored in it.
            migrationBuilder.DropColumn(
                name: "CardToCash",
                table: "TrCashierDailyReports");
        }
    }
}
