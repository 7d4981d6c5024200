/*
 * Adds a nullable datetime2 CounterDate column to the AkTurns table on upgrade and drops it again
 * on downgrade.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230712140056_ak_counter_date")]
    public partial class ak_counter_date : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing AkTurns rows need no default value and read as null until a
            // date is written.
            migrationBuilder.AddColumn<DateTime>(
                name: "CounterDate",
                table: "AkTurns",
                type: "datetime2",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any dates stored in it, so Down loses that data once
            // rows have been filled.
            migrationBuilder.DropColumn(
                name: "CounterDate",
                table: "AkTurns");
        }
    }
}
