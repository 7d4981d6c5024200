/*
 * Turns the Production table's Status column into a foreign key to ProductionStatus.Id as an EF
 * Core migration. Up renames the column, indexes it, then adds the key; Down undoes these steps in
 * reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240127141958_production_status")]
    public partial class production_status : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Renaming keeps the stored values, so each existing value must match a
            // ProductionStatus Id for the key below to be added.
            migrationBuilder.RenameColumn(
                name: "Status",
                table: "Production",
                newName: "StatusId");

            migrationBuilder.CreateIndex(
                name: "IX_Production_StatusId",
                table: "Production",
                column: "StatusId");

            // With cascade, deleting a ProductionStatus row also deletes every Production row that
            // refers to it.
            migrationBuilder.AddForeignKey(
                name: "FK_Production_ProductionStatus_StatusId",
                table: "Production",
                column: "StatusId",
                principalTable: "ProductionStatus",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key is dropped first so the index and column it relies on can then be changed.
            migrationBuilder.DropForeignKey(
                name: "FK_Production_ProductionStatus_StatusId",
                table: "Production");

            migrationBuilder.DropIndex(
                name: "IX_Production_StatusId",
                table: "Production");

            migrationBuilder.RenameColumn(
                name: "StatusId",
                table: "Production",
                newName: "Status");
        }
    }
}
