using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class ak_counter_date : Migration
    {
    }
}
