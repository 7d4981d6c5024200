/*
 * Migration that changes how many decimal places the TrUnits.ConvertRatio column holds: Up raises
 * it from two to five, and Down restores two.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220420142621_unitChangeRateDecimals")]
    public partial class unitChangeRateDecimals : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Total precision stays 18, so the integer part shrinks from 16 digits to 13.
            migrationBuilder.AlterColumn<decimal>(
                name: "ConvertRatio",
                table: "TrUnits",
                type: "DECIMAL(18,5)",
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,2)");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // A stored ratio such as 0.12345 cannot keep its last three digits here.
            migrationBuilder.AlterColumn<decimal>(
                name: "ConvertRatio",
                table: "TrUnits",
                type: "DECIMAL(18,2)",
                oldClrType: typeof(decimal),
                oldType: "DECIMAL(18,5)");
        }
    }
}
