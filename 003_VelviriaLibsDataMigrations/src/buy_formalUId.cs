/*
 * Schema migration that adds a required integer FormalUId column to the TrBuyFactors table and,
 * when rolled back, removes it again.
 */
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240420085710_buy_formalUId")]
    public partial class buy_formalUId : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is not nullable, rows already in the table are filled with the
            // default value 0.
            migrationBuilder.AddColumn<int>(
                name: "FormalUId",
                table: "TrBuyFactors",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards its stored values. Running Up again brings it back with
            // 0 in every row.
            migrationBuilder.DropColumn(
                name: "FormalUId",
                table: "TrBuyFactors");
        }
    }
}
