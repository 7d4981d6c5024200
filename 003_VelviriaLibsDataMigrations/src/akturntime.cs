using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Velviria.Libs.Data.Migrations;

/// <inheritdoc />
[DbContext(typeof(DatabaseContext))]
[Migration("20230622143627_ak-turn-time")]
public partial class akturntime : Migration
{
}
