/*
 * Entity Framework Core migration that adds a nullable time column to AkTurns and a non-null bit
 * column to AkPersonels, and drops both again on rollback.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Velviria.Libs.Data;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230712142545_ak_manager")]
    public partial class ak_manager : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Being nullable, existing rows simply get NULL, so no default is needed.
            migrationBuilder.AddColumn<TimeSpan>(
                name: "CounterTime",
                table: "AkTurns",
                type: "time",
                nullable: true);

            // A non-null column added to a populated table needs a default, so every existing row
            // starts as false.
            migrationBuilder.AddColumn<bool>(
                name: "IsManager",
                table: "AkPersonels",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any values stored in both columns.
            migrationBuilder.DropColumn(
                name: "CounterTime",
                table: "AkTurns");

            migrationBuilder.DropColumn(
                name: "IsManager",
                table: "AkPersonels");
        }
    }
}
