using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Velviria.Models.Entities;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class doc_transfer : Migration
    {
    }
}
