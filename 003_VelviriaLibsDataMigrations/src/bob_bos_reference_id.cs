/*
 * Entity Framework Core migration that adds two nullable int columns to the AccDocReferences
 * table, and whose Down step drops both again on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220519135205_bob_bos_reference_id")]
    public partial class bob_bos_reference_id : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The columns are nullable, so existing rows need no default value and hold null.
            migrationBuilder.AddColumn<int>(
                name: "BackOfBuyFactorId",
                table: "AccDocReferences",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "BackOfSellFactorId",
                table: "AccDocReferences",
                type: "int",
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes Up column for column, and any values stored in these columns since Up
            // ran are lost.
            migrationBuilder.DropColumn(
                name: "BackOfBuyFactorId",
                table: "AccDocReferences");

            migrationBuilder.DropColumn(
                name: "BackOfSellFactorId",
                table: "AccDocReferences");
        }
    }
}
