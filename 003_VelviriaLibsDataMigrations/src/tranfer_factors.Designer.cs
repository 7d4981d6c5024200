using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240213140121_tranfer_factors")]
    public partial class tranfer_factors : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<bool>(
                name: "IsTransfered",
                table: "TrSellFactors",
                type: "bit",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "SourceUId",
                table: "TrSellFactors",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "IsTransfered",
                table: "TrBuyFactors",
                type: "bit",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "SourceUId",
                table: "TrBuyFactors",
                type: "int",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "IsTransfered",
                table: "TrSellFactors");

            migrationBuilder.DropColumn(
                name: "SourceUId",
                table: "TrSellFactors");

            migrationBuilder.DropColumn(
                name: "IsTransfered",
                table: "TrBuyFactors");

            migrationBuilder.DropColumn(
                name: "SourceUId",
                table: "TrBuyFactors");
        }
    }
}
