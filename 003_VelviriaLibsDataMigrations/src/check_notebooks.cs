/*
 * Undoes the check_notebooks migration by removing the notebook page link from ExCheques and
 * dropping the notebook and notebook page tables.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class check_notebooks : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key is dropped first because ExCheckNotebookPages cannot be dropped
            // while ExCheques still references it.
            migrationBuilder.DropForeignKey(
                name: "FK_ExCheques_ExCheckNotebookPages_NotebookPageId",
                table: "ExCheques");

            migrationBuilder.DropTable(
                name: "ExCheckNotebookPages");

            migrationBuilder.DropTable(
                name: "ExCheckNotebooks");

            // The index on NotebookPageId is dropped before the column it covers.
            migrationBuilder.DropIndex(
                name: "IX_ExCheques_NotebookPageId",
                table: "ExCheques");

            migrationBuilder.DropColumn(
                name: "NotebookPageId",
                table: "ExCheques");
        }
    }
}
