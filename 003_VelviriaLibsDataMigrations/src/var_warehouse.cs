/*
 * Gives TrArticleProductVars two optional links, one to a TrWarehouseFactorArticles row and one to
 * a TrWarehouseTransferArticles row. Up adds each link as a nullable int column, indexes it, then
 * binds it by a foreign key to the target's Id. Down removes the same objects in reverse order:
 * foreign keys, then indexes, then columns.
 */
#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Migrations;

    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20221223144019_var_warehouse")]
    public partial class var_warehouse : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in the table get NULL and need no default value; nothing
            // here stops a row from linking to both targets or to neither.
            migrationBuilder.AddColumn<int>(
                name: "WarehouseFactorId",
                table: "TrArticleProductVars",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "WarehouseTransferArticleId",
                table: "TrArticleProductVars",
                type: "int",
                nullable: true);

            // Each new key column gets its own index, so lookups and joins by either key need not
            // scan the table.
            migrationBuilder.CreateIndex(
                name: "IX_TrArticleProductVars_WarehouseFactorId",
                table: "TrArticleProductVars",
                column: "WarehouseFactorId");

            migrationBuilder.CreateIndex(
                name: "IX_TrArticleProductVars_WarehouseTransferArticleId",
                table: "TrArticleProductVars",
                column: "WarehouseTransferArticleId");

            // Only the principal column is named, so the key targets Id; no onDelete is given, so
            // the builder's default referential action applies.
            migrationBuilder.AddForeignKey(
                name: "FK_TrArticleProductVars_TrWarehouseFactorArticles_WarehouseFactorId",
                table: "TrArticleProductVars",
                column: "WarehouseFactorId",
                principalTable: "TrWarehouseFactorArticles",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_TrArticleProductVars_TrWarehouseTransferArticles_WarehouseTransferArticleId",
                table: "TrArticleProductVars",
                column: "WarehouseTransferArticleId",
                principalTable: "TrWarehouseTransferArticles",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraints are dropped first because they still depend on the indexes and
            // columns removed below.
            migrationBuilder.DropForeignKey(
                name: "FK_TrArticleProductVars_TrWarehouseFactorArticles_WarehouseFactorId",
                table: "TrArticleProductVars");

            migrationBuilder.DropForeignKey(
                name: "FK_TrArticleProductVars_TrWarehouseTransferArticles_WarehouseTransferArticleId",
                table: "TrArticleProductVars");

            migrationBuilder.DropIndex(
                name: "IX_TrArticleProductVars_WarehouseFactorId",
                table: "TrArticleProductVars");

            migrationBuilder.DropIndex(
                name: "IX_TrArticleProductVars_WarehouseTransferArticleId",
                table: "TrArticleProductVars");

            // Columns go last; dropping them loses the stored links, so running Up again brings
            // the columns back as NULL.
            migrationBuilder.DropColumn(
                name: "WarehouseFactorId",
                table: "TrArticleProductVars");

            migrationBuilder.DropColumn(
                name: "WarehouseTransferArticleId",
                table: "TrArticleProductVars");
        }
    }
}
