using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240210071658_solratix-issues")]
    public partial class akbariissues : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgeryServices_AkServices_ServiceId",
                table: "AkSurgeryServices");

            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgeryServices_AkSurgery_SurgeryId",
                table: "AkSurgeryServices");

            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgeryServices_MainUsers_UpdatedById",
                table: "AkSurgeryServices");

            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgeryServices_AkServices_ServiceId",
                table: "AkSurgeryServices",
                column: "ServiceId",
                principalTable: "AkServices",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgeryServices_AkSurgery_SurgeryId",
                table: "AkSurgeryServices",
                column: "SurgeryId",
                principalTable: "AkSurgery",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgeryServices_MainUsers_UpdatedById",
                table: "AkSurgeryServices",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgeryServices_AkServices_ServiceId",
                table: "AkSurgeryServices");

            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgeryServices_AkSurgery_SurgeryId",
                table: "AkSurgeryServices");

            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgeryServices_MainUsers_UpdatedById",
                table: "AkSurgeryServices");

            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgeryServices_AkServices_ServiceId",
                table: "AkSurgeryServices",
                column: "ServiceId",
                principalTable: "AkServices",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgeryServices_AkSurgery_SurgeryId",
                table: "AkSurgeryServices",
                column: "SurgeryId",
                principalTable: "AkSurgery",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgeryServices_MainUsers_UpdatedById",
                table: "AkSurgeryServices",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
