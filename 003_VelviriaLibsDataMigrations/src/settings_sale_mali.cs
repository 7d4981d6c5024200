/*
 * Links MainSettings to MainSaleMali. Up adds a nullable SaleMaliId column, indexes it and adds
 * the foreign key. Down undoes these three steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240409122732_settings_sale_mali")]
    public partial class settings_sale_mali : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing MainSettings rows take NULL and the column can be added to a
            // filled table.
            migrationBuilder.AddColumn<int>(
                name: "SaleMaliId",
                table: "MainSettings",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_MainSettings_SaleMaliId",
                table: "MainSettings",
                column: "SaleMaliId");

            // Restrict makes deleting a MainSaleMali row fail while any settings row still
            // references it.
            migrationBuilder.AddForeignKey(
                name: "FK_MainSettings_MainSaleMali_SaleMaliId",
                table: "MainSettings",
                column: "SaleMaliId",
                principalTable: "MainSaleMali",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key is dropped first because the column it relies on cannot be removed
            // while it exists.
            migrationBuilder.DropForeignKey(
                name: "FK_MainSettings_MainSaleMali_SaleMaliId",
                table: "MainSettings");

            migrationBuilder.DropIndex(
                name: "IX_MainSettings_SaleMaliId",
                table: "MainSettings");

            migrationBuilder.DropColumn(
                name: "SaleMaliId",
                table: "MainSettings");
        }
    }
}
