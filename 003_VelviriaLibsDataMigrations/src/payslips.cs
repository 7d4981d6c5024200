/*
 * Reverting this Entity Framework Core migration drops the SalPaySlips table that the migration
 * creates.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class payslips : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also deletes every row stored in it, so rolling back loses all
            // payslip data.
            migrationBuilder.DropTable(
                name: "SalPaySlips");
        }
    }
}
