/*
 * Adds a required service reference to AkSkinTurnConsumes rows: a ServiceId column, an index on
 * it, and a foreign key to AkServices.Id. Down undoes these steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240102123352_ak-skin-consumes_serviceId")]
    public partial class akskinconsumes_serviceId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so rows already in the table are filled with 0.
            migrationBuilder.AddColumn<int>(
                name: "ServiceId",
                table: "AkSkinTurnConsumes",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Indexes ServiceId so that lookups and joins on the service use the index.
            migrationBuilder.CreateIndex(
                name: "IX_AkSkinTurnConsumes_ServiceId",
                table: "AkSkinTurnConsumes",
                column: "ServiceId");

            // With Cascade, deleting an AkServices row also deletes every consume row that points
            // to it.
            migrationBuilder.AddForeignKey(
                name: "FK_AkSkinTurnConsumes_AkServices_ServiceId",
                table: "AkSkinTurnConsumes",
                column: "ServiceId",
                principalTable: "AkServices",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key depends on the column, so it is dropped before the index and the
            // column.
            migrationBuilder.DropForeignKey(
                name: "FK_AkSkinTurnConsumes_AkServices_ServiceId",
                table: "AkSkinTurnConsumes");

            migrationBuilder.DropIndex(
                name: "IX_AkSkinTurnConsumes_ServiceId",
                table: "AkSkinTurnConsumes");

            migrationBuilder.DropColumn(
                name: "ServiceId",
                table: "AkSkinTurnConsumes");
        }
    }
}
