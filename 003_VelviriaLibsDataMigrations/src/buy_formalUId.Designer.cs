using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class buy_formalUId : Migration
    {
    }
}
