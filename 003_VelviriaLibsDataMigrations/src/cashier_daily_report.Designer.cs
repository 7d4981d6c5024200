using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class cashier_daily_report : Migration
    {
    }
}
