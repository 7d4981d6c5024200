using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Velviria.Libs.Data;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class ak_call_time : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
