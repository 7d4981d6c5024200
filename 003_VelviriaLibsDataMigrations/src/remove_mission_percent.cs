/*
 * Entity Framework Core migration that drops the NormalMissionPercent column from the SalDefs
 * table and, on rollback, adds it back as a non-nullable DECIMAL(18,2) column.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230218085046_remove_mission_percent")]
    public partial class remove_mission_percent : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards its stored values, and Down cannot bring them back.
            migrationBuilder.DropColumn(
                name: "NormalMissionPercent",
                table: "SalDefs");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each existing row gets 0 here, since a non-nullable column added to a table that
            // already has rows needs a default value.
            migrationBuilder.AddColumn<decimal>(
                name: "NormalMissionPercent",
                table: "SalDefs",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);
        }
    }
}
