/*
 * Links each AkSurgery row to a row in AkDoctors through a new required DoctorId column. Up adds
 * the column, indexes it and then adds the foreign key. Down undoes these steps in reverse order,
 * so the key is dropped before its index and column.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230809133104_ak_surgery_doctorId")]
    public partial class ak_surgery_doctorId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, rows already in AkSurgery receive the default
            // value 0 when it is added.
            migrationBuilder.AddColumn<int>(
                name: "DoctorId",
                table: "AkSurgery",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.CreateIndex(
                name: "IX_AkSurgery_DoctorId",
                table: "AkSurgery",
                column: "DoctorId");

            // Restrict blocks deleting an AkDoctors row while any surgery still references it.
            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgery_AkDoctors_DoctorId",
                table: "AkSurgery",
                column: "DoctorId",
                principalTable: "AkDoctors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgery_AkDoctors_DoctorId",
                table: "AkSurgery");

            migrationBuilder.DropIndex(
                name: "IX_AkSurgery_DoctorId",
                table: "AkSurgery");

            migrationBuilder.DropColumn(
                name: "DoctorId",
                table: "AkSurgery");
        }
    }
}
