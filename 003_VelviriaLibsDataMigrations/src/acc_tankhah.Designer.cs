using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class acc_tankhah : Migration
    {
    }
}
