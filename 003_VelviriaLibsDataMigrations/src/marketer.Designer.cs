using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
#nullable disable
namespace Velviria.Libs.Data.Migrations {
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220507124317_marketer")]
    public partial class marketer : Migration {
    }
}
