/*
 * EF Core migration that adds a required integer ReceiveType column to the AkPreSurgeryTasks table
 * in Up and drops it again in Down.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240308125435_ak-surgery_type")]
    public partial class aksurgery_type : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, existing rows need a value, so each one receives
            // 0.
            migrationBuilder.AddColumn<int>(
                name: "ReceiveType",
                table: "AkPreSurgeryTasks",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards all stored ReceiveType values, and reapplying Up resets every
            // row to 0.
            migrationBuilder.DropColumn(
                name: "ReceiveType",
                table: "AkPreSurgeryTasks");
        }
    }
}
