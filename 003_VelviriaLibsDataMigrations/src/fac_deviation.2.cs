using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations;

/// <inheritdoc />
[DbContext(typeof(DatabaseContext))]
[Migration("20240124111953_fac_deviation")]
public partial class fac_deviation : Migration
{
}
