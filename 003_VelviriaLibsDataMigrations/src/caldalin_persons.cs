using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    public partial class caldalin_persons : Migration
    {        
    }
}
