/*
 * Undoes a salary schema change: Down deletes three salary tables, then removes three columns from
 * FloatPersons and one from FloatGroups.
 */
#nullable disable


using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    public partial class salary_init : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these tables discards every row stored in them, so rolling back loses all
            // salary data.
            migrationBuilder.DropTable(
                name: "SalDefs");

            migrationBuilder.DropTable(
                name: "SalPersonels");

            migrationBuilder.DropTable(
                name: "SalRoles");

            // Each DropColumn discards that column's stored values for every FloatPersons row.
            migrationBuilder.DropColumn(
                name: "AccountNumber",
                table: "FloatPersons");

            migrationBuilder.DropColumn(
                name: "CardNumber",
                table: "FloatPersons");

            migrationBuilder.DropColumn(
                name: "PhotoUrl",
                table: "FloatPersons");

            // FloatGroups is changed only by this one column.
            migrationBuilder.DropColumn(
                name: "CorporateType",
                table: "FloatGroups");
        }
    }
}
