#nullable disable

namespace Velviria.Libs.Data.Migrations;

using Microsoft.EntityFrameworkCore.Migrations;

/// <summary>
/// ak_turn_receives.
/// </summary>
public partial class ak_turn_receives : Migration
{
}
