/*
 * Gives an Entity Framework Core migration class a public parameterless constructor that does
 * nothing itself.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    public partial class cashier_settings_missed : Migration
    {
        /// <summary>
        /// The empty body means construction only runs the base Migration constructor.
        /// </summary>
        public cashier_settings_missed()
        {
        }
    }
}
