using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20221116135644_cashier_settings_shobe_float")]
    /// <inheritdoc />
    public partial class cashier_settings_shobe_float : Migration
    {
    }
}
