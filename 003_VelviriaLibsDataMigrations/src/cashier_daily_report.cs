/*
 * Reverts the cashier daily report migration by dropping its three tables when EF Core rolls the
 * database back past it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class cashier_daily_report : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(@"TrCashierDailyReportBrokens");
            migrationBuilder.DropTable(@"TrCashierDailyReportExpires");
            // The reports table is dropped last, after the broken and expire tables.
            migrationBuilder.DropTable(@"TrCashierDailyReports");
        }
    }
}
