/*
 * Declares an Entity Framework Core migration class with an empty public constructor.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    public partial class ak_add_missed_amount : Migration
    {
        public ak_add_missed_amount()
        {
        }
    }
}
