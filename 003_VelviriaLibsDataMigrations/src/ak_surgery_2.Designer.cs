using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Velviria.Libs.Data.Migrations;
public partial class ak_surgery_2 : Migration
{
}
