using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class ak_permissions_update : Migration
    {
    }
}
