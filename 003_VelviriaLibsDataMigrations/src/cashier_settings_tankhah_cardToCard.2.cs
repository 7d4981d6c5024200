using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Velviria.Libs.Data;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220728135736_cashier_settings_tankhah_cardToCard")]
    public partial class cashier_settings_tankhah_cardToCard : Migration
    {
    }
}
