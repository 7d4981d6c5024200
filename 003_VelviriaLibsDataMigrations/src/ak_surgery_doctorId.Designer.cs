using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class ak_surgery_doctorId : Migration
    {
    }
}
