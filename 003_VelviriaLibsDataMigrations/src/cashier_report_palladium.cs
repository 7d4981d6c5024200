using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220728133408_cashier_report_palladium")]
    public partial class cashier_report_palladium : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
