/*
 * An Entity Framework Core migration that ties AkPersonels rows to MainUsers. Up removes the Name
 * and Password columns, renames UId to UserId, indexes it and makes it a foreign key to
 * MainUsers.Id. Down undoes these steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230605162211_solratix_userId")]
    public partial class solratix_userId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping this column deletes its stored values, and Down cannot bring them back.
            migrationBuilder.DropColumn(
                name: "Name",
                table: "AkPersonels");

            migrationBuilder.DropColumn(
                name: "Password",
                table: "AkPersonels");

            // The rename keeps the existing UId values, so each non-null value must already match
            // a MainUsers Id, or adding the foreign key below fails.
            migrationBuilder.RenameColumn(
                name: "UId",
                table: "AkPersonels",
                newName: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_AkPersonels_UserId",
                table: "AkPersonels",
                column: "UserId");

            // With Restrict, deleting a MainUsers row that an AkPersonels row still references is
            // refused.
            migrationBuilder.AddForeignKey(
                name: "FK_AkPersonels_MainUsers_UserId",
                table: "AkPersonels",
                column: "UserId",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key is removed before the index and the rename because it references the UserId
            // column.
            migrationBuilder.DropForeignKey(
                name: "FK_AkPersonels_MainUsers_UserId",
                table: "AkPersonels");

            migrationBuilder.DropIndex(
                name: "IX_AkPersonels_UserId",
                table: "AkPersonels");

            migrationBuilder.RenameColumn(
                name: "UserId",
                table: "AkPersonels",
                newName: "UId");

            // Name comes back as an empty nullable column, so rows rolled back through Down hold
            // null here.
            migrationBuilder.AddColumn<string>(
                name: "Name",
                table: "AkPersonels",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Password",
                table: "AkPersonels",
                type: "nvarchar(max)",
                nullable: true);
        }
    }
}
