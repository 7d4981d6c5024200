using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Velviria.Libs.Data;
using Velviria.Models.Enums;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class componentcascade : Migration
    {
    }
}
