using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230513130412_service_factors")]
    public partial class service_factors : Migration
    {
        /// <summary>
        /// Empty constructor; the migration's schema steps live in the other parts of this partial
        /// class.
        /// </summary>
        public service_factors()
        {
        }
    }
}
