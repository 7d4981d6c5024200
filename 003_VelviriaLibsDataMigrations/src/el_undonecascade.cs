/*
 * Changes how deleting rows in ElServiceArticles and MainUsers affects the ElUndoneServices rows
 * that reference them. Up recreates the ArticleId key so that deleting an article cascades to its
 * rows, and recreates the UpdatedById key with the default action. Down restores Restrict on both
 * keys. Each key is dropped and added again under the same name, because the migration builder has
 * no operation that changes a key's delete action in place.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240923131808_el_undone-cascade")]
    public partial class el_undonecascade : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both drops must run before the adds, because each new key reuses the name of the key
            // being dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_ElUndoneServices_ElServiceArticles_ArticleId",
                table: "ElUndoneServices");

            migrationBuilder.DropForeignKey(
                name: "FK_ElUndoneServices_MainUsers_UpdatedById",
                table: "ElUndoneServices");

            // With Cascade, deleting the ElServiceArticles row with Id 7 also deletes every
            // ElUndoneServices row whose ArticleId is 7.
            migrationBuilder.AddForeignKey(
                name: "FK_ElUndoneServices_ElServiceArticles_ArticleId",
                table: "ElUndoneServices",
                column: "ArticleId",
                principalTable: "ElServiceArticles",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // No onDelete is given, so this key gets the builder's default, NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_ElUndoneServices_MainUsers_UpdatedById",
                table: "ElUndoneServices",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_ElUndoneServices_ElServiceArticles_ArticleId",
                table: "ElUndoneServices");

            migrationBuilder.DropForeignKey(
                name: "FK_ElUndoneServices_MainUsers_UpdatedById",
                table: "ElUndoneServices");

            migrationBuilder.AddForeignKey(
                name: "FK_ElUndoneServices_ElServiceArticles_ArticleId",
                table: "ElUndoneServices",
                column: "ArticleId",
                principalTable: "ElServiceArticles",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Unlike in Up, this key names Restrict explicitly.
            migrationBuilder.AddForeignKey(
                name: "FK_ElUndoneServices_MainUsers_UpdatedById",
                table: "ElUndoneServices",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
