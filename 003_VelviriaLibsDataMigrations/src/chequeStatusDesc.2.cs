using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations;

[DbContext(typeof(DatabaseContext))]
[Migration("20220427082057_chequeStatusDesc")]
public partial class chequeStatusDesc : Migration
{
}
