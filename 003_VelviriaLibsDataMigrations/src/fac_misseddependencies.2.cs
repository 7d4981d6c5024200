using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240121135041_fac_missed-dependencies")]
    public partial class fac_misseddependencies : Migration
    {
    }
}
