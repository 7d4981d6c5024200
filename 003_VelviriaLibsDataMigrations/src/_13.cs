/*
 * EF Core migration that adds a non-nullable int CashNumber column to TrSellFactors, with Down
 * removing it again.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220331083218_1.3")]
    public partial class _13 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 fills rows already in the table, which a non-nullable column could
            // not otherwise accept.
            migrationBuilder.AddColumn<int>(
                name: "CashNumber",
                table: "TrSellFactors",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Stored CashNumber values are lost here, and reapplying Up sets them all to 0.
            migrationBuilder.DropColumn(
                name: "CashNumber",
                table: "TrSellFactors");
        }
    }
}
