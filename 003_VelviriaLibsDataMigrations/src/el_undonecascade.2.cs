using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240923131808_el_undone-cascade")]
    public partial class el_undonecascade : Migration
    {
        /// <summary>
        /// Empty constructor; the migration's schema operations are in the other part of this
        /// partial class.
        /// </summary>
        public el_undonecascade()
        {
        }
    }
}
