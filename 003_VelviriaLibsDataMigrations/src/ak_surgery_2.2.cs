using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Velviria.Libs.Data.Migrations;

[DbContext(typeof(DatabaseContext))]
[Migration("20230809125756_ak_surgery_2")]
public partial class ak_surgery_2 : Migration
{
}
