using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using System.Diagnostics.CodeAnalysis;
using Velviria.Models.Entities;
using Velviria.Models.Org.Entities;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class missed_dariksell : Migration
    {
    }
}
