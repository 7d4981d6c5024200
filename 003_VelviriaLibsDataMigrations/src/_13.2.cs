using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220331083218_1.3")]
    public partial class _13 : Migration
    {
    }
}
