#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional
#pragma warning disable CS1591

using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class fac_initialize : Migration
    {

    }
}
