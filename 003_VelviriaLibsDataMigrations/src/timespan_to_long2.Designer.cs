#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class timespan_to_long2 : Migration
    {
    }
}
