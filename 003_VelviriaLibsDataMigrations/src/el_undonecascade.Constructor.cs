/*
 * Gives the partial migration class an explicit parameterless constructor that adds no setup of
 * its own.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class el_undonecascade : Migration
    {
        /// <summary>
        /// With an empty body, creating the migration runs only the base Migration constructor.
        /// </summary>
        public el_undonecascade()
        {
        }
    }
}
