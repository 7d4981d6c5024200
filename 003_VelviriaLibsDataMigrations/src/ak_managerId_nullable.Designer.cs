using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230709175231_ak_managerId_nullable")]
    public partial class ak_managerId_nullable : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_AkTurnReports_AkPersonels_ManagerId",
                table: "AkTurnReports");

            migrationBuilder.AlterColumn<int>(
                name: "ManagerId",
                table: "AkTurnReports",
                type: "int",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "int");

            migrationBuilder.AddForeignKey(
                name: "FK_AkTurnReports_AkPersonels_ManagerId",
                table: "AkTurnReports",
                column: "ManagerId",
                principalTable: "AkPersonels",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_AkTurnReports_AkPersonels_ManagerId",
                table: "AkTurnReports");

            migrationBuilder.AlterColumn<int>(
                name: "ManagerId",
                table: "AkTurnReports",
                type: "int",
                nullable: false,
                defaultValue: 0,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);

            migrationBuilder.AddForeignKey(
                name: "FK_AkTurnReports_AkPersonels_ManagerId",
                table: "AkTurnReports",
                column: "ManagerId",
                principalTable: "AkPersonels",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
