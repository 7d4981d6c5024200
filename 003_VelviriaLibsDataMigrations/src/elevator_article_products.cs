/*
 * Applies an Entity Framework Core schema change that shifts the sell-factor foreign key from
 * ElServiceArticles to ElServiceArticleDevices, removes the service-factor link, ties each
 * ElServices row to an AccDocs row through DocId, and adds an ElServiceArticleDeviceProducts table
 * that records products per article device. Up and Down both run in dependency order: constraints
 * are removed before the columns they bind, and added only after their columns, tables and indexes
 * exist. Down rebuilds the earlier columns and keys but restores none of the values that Up
 * dropped.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240904093207_elevator_article_products")]
    public partial class elevator_article_products : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <summary>
        /// Up removes the article-level factor columns before adding anything, so the drop steps
        /// never touch objects this method creates.
        /// </summary>
        protected override void Up(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Foreign keys go first because SQL Server refuses to drop a column that a constraint
            // still references.
            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticles_TrSellFactors_SellFactorId",
                table: "ElServiceArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticles_TrServiceFactors_ServiceFactorId",
                table: "ElServiceArticles");

            // The indexes must also go before DropColumn, which SQL Server rejects while an index
            // still covers the column.
            migrationBuilder.DropIndex(
                name: "IX_ElServiceArticles_SellFactorId",
                table: "ElServiceArticles");

            migrationBuilder.DropIndex(
                name: "IX_ElServiceArticles_ServiceFactorId",
                table: "ElServiceArticles");

            // Column values are not copied anywhere, so existing sell-factor and service-factor
            // links on articles are gone once these drops run.
            migrationBuilder.DropColumn(
                name: "SellFactorId",
                table: "ElServiceArticles");

            migrationBuilder.DropColumn(
                name: "ServiceFactorId",
                table: "ElServiceArticles");

            // Non-nullable with default 0, so every existing ElServices row receives DocId 0 when
            // the column is added.
            migrationBuilder.AddColumn<int>(
                name: "DocId",
                table: "ElServices",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Nullable, so existing device rows start without a sell factor and none is ever
            // required.
            migrationBuilder.AddColumn<int>(
                name: "SellFactorId",
                table: "ElServiceArticleDevices",
                type: "int",
                nullable: true);

            // Each row ties one required article device to an optional product, with a quantity, a
            // consumable flag, a required update time, an optional execution time and an optional
            // updating user.
            migrationBuilder.CreateTable(
                name: "ElServiceArticleDeviceProducts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ServiceArticleDeviceId = table.Column<int>(type: "int", nullable: false),
                    ProductId = table.Column<int>(type: "int", nullable: true),
                    Quantity = table.Column<int>(type: "int", nullable: false),
                    IsConsumable = table.Column<bool>(type: "bit", nullable: false),
                    UpdatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ExecutedDate = table.Column<DateTime>(type: "datetime2", nullable: true),
                    UpdatedById = table.Column<int>(type: "int", nullable: true),
                },
                constraints: table =>
                {
                    // Id is an identity column seeded at 1 and stepping by 1, so inserts leave its
                    // value to the database.
                    table.PrimaryKey("PK_ElServiceArticleDeviceProducts", x => x.Id);
                    // All three keys use Restrict: deleting a device, user or product that rows
                    // here still reference fails instead of cascading.
                    table.ForeignKey(
                        name: "FK_ElServiceArticleDeviceProducts_ElServiceArticleDevices_ServiceArticleDeviceId",
                        column: x => x.ServiceArticleDeviceId,
                        principalTable: "ElServiceArticleDevices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_ElServiceArticleDeviceProducts_MainUsers_UpdatedById",
                        column: x => x.UpdatedById,
                        principalTable: "MainUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_ElServiceArticleDeviceProducts_TrProducts_ProductId",
                        column: x => x.ProductId,
                        principalTable: "TrProducts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Each new foreign key column gets its own index, which serves joins and the lookups
            // the Restrict checks make when a parent row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_ElServices_DocId",
                table: "ElServices",
                column: "DocId");

            migrationBuilder.CreateIndex(
                name: "IX_ElServiceArticleDevices_SellFactorId",
                table: "ElServiceArticleDevices",
                column: "SellFactorId");

            migrationBuilder.CreateIndex(
                name: "IX_ElServiceArticleDeviceProducts_ProductId",
                table: "ElServiceArticleDeviceProducts",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ElServiceArticleDeviceProducts_ServiceArticleDeviceId",
                table: "ElServiceArticleDeviceProducts",
                column: "ServiceArticleDeviceId");

            migrationBuilder.CreateIndex(
                name: "IX_ElServiceArticleDeviceProducts_UpdatedById",
                table: "ElServiceArticleDeviceProducts",
                column: "UpdatedById");

            // These keys are added last, once their columns and indexes exist.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleDevices_TrSellFactors_SellFactorId",
                table: "ElServiceArticleDevices",
                column: "SellFactorId",
                principalTable: "TrSellFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // With Restrict, an AccDocs row cannot be deleted while any ElServices row points at
            // it through DocId.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServices_AccDocs_DocId",
                table: "ElServices",
                column: "DocId",
                principalTable: "AccDocs",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <summary>
        /// Down undoes Up in mirror order, dropping the new constraints first so the table and
        /// columns they bind can be removed.
        /// </summary>
        protected override void Down(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleDevices_TrSellFactors_SellFactorId",
                table: "ElServiceArticleDevices");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServices_AccDocs_DocId",
                table: "ElServices");

            // Dropping the table takes its own keys and indexes with it, so they need no separate
            // steps.
            migrationBuilder.DropTable(
                name: "ElServiceArticleDeviceProducts");

            migrationBuilder.DropIndex(
                name: "IX_ElServices_DocId",
                table: "ElServices");

            migrationBuilder.DropIndex(
                name: "IX_ElServiceArticleDevices_SellFactorId",
                table: "ElServiceArticleDevices");

            // DocId and the device-level SellFactorId values are discarded here, just as Up
            // discarded the article-level factor values.
            migrationBuilder.DropColumn(
                name: "DocId",
                table: "ElServices");

            migrationBuilder.DropColumn(
                name: "SellFactorId",
                table: "ElServiceArticleDevices");

            // Both columns come back nullable and empty; their earlier values are not restored.
            migrationBuilder.AddColumn<int>(
                name: "SellFactorId",
                table: "ElServiceArticles",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "ServiceFactorId",
                table: "ElServiceArticles",
                type: "int",
                nullable: true);

            // Indexes are recreated before the foreign keys that use them, matching the order Up
            // used for the new columns.
            migrationBuilder.CreateIndex(
                name: "IX_ElServiceArticles_SellFactorId",
                table: "ElServiceArticles",
                column: "SellFactorId");

            migrationBuilder.CreateIndex(
                name: "IX_ElServiceArticles_ServiceFactorId",
                table: "ElServiceArticles",
                column: "ServiceFactorId");

            // The article-level foreign keys are rebuilt only after their columns and indexes are
            // back in place.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticles_TrSellFactors_SellFactorId",
                table: "ElServiceArticles",
                column: "SellFactorId",
                principalTable: "TrSellFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticles_TrServiceFactors_ServiceFactorId",
                table: "ElServiceArticles",
                column: "ServiceFactorId",
                principalTable: "TrServiceFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
