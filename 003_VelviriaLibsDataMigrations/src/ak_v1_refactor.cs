using Microsoft.EntityFrameworkCore.Infrastructure;
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230715084710_ak_v1_refactor")]
    public partial class ak_v1_refactor : Migration
    {
    }
}
