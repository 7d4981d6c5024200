using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CS8981
namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230923083945_ak_attachment_user")]
    public partial class ak_attachment_user : Migration
    {

        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<int>(
                name: "UserId",
                table: "AkPatientAttachments",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.CreateIndex(
                name: "IX_AkPatientAttachments_UserId",
                table: "AkPatientAttachments",
                column: "UserId");

            migrationBuilder.AddForeignKey(
                name: "FK_AkPatientAttachments_MainUsers_UserId",
                table: "AkPatientAttachments",
                column: "UserId",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_AkPatientAttachments_MainUsers_UserId",
                table: "AkPatientAttachments");

            migrationBuilder.DropIndex(
                name: "IX_AkPatientAttachments_UserId",
                table: "AkPatientAttachments");

            migrationBuilder.DropColumn(
                name: "UserId",
                table: "AkPatientAttachments");
        }
    }
}
#pragma warning restore CS8981
