/*
 * An Entity Framework Core migration that adds a required integer FormalUId column to the
 * TrSellFactors table on Up and removes it on Down.
 */
#nullable disable
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230313133602_formal_uid")]
    public partial class formal_uid : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the default of 0 fills every row already in the table
            // when the column is added.
            migrationBuilder.AddColumn<int>(
                name: "FormalUId",
                table: "TrSellFactors",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every FormalUId value stored since Up ran.
            migrationBuilder.DropColumn(
                name: "FormalUId",
                table: "TrSellFactors");
        }
    }
}
