/*
 * Changes the delete rule of thirteen foreign keys held by the ElServiceArticles,
 * ElServiceArticleDevices and ElServiceArticleProducts tables. Up drops each constraint and
 * recreates it under the same name, on the same column and principal. Seven of them get
 * ReferentialAction.Cascade; the other six are added without an onDelete argument, so they take
 * the MigrationBuilder default of NoAction. Down drops the same thirteen and recreates every one
 * with ReferentialAction.Restrict. In both directions all drops come before any add, because each
 * recreated constraint reuses the name of the one it replaces.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using Velviria.Libs.Data;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional.

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240915085634_el_cascade_service_articles")]
    /// <inheritdoc />
    public partial class el_cascade_service_articles : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A foreign key's delete rule is changed here by dropping the constraint and adding it
            // again. All thirteen are dropped first, so no AddForeignKey below meets a constraint
            // of the same name still in place. Only the constraints are touched: no column or data
            // changes in this migration.
            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleDevices_ElPersonDevices_DeviceId",
                table: "ElServiceArticleDevices");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleDevices_ElServiceArticles_ServiceArticleId",
                table: "ElServiceArticleDevices");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleDevices_MainUsers_UpdatedById",
                table: "ElServiceArticleDevices");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleDevices_TrSellFactors_SellFactorId",
                table: "ElServiceArticleDevices");

            // The five keys on ElServiceArticleProducts are dropped next. They link each row to
            // its article, the updating user, a product, a unit and a warehouse.
            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleProducts_ElServiceArticles_ServiceArticleId",
                table: "ElServiceArticleProducts");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleProducts_MainUsers_UpdatedById",
                table: "ElServiceArticleProducts");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleProducts_TrProducts_ProductId",
                table: "ElServiceArticleProducts");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleProducts_TrUnits_UnitId",
                table: "ElServiceArticleProducts");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleProducts_TrWarehouses_WarehouseId",
                table: "ElServiceArticleProducts");

            // The last four drops are the keys on ElServiceArticles itself. This table is the
            // principal for both child tables above, so its own rules decide how far a delete can
            // chain.
            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticles_ElServices_ServiceId",
                table: "ElServiceArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticles_FloatPersons_CustomerId",
                table: "ElServiceArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticles_MainUsers_UpdatedById",
                table: "ElServiceArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticles_TrSellFactors_SellFactorId",
                table: "ElServiceArticles");

            // From here each key is recreated with only the delete rule differing from the one
            // dropped. With Cascade, deleting an ElPersonDevices row also deletes every
            // ElServiceArticleDevices row whose DeviceId holds that Id.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleDevices_ElPersonDevices_DeviceId",
                table: "ElServiceArticleDevices",
                column: "DeviceId",
                principalTable: "ElPersonDevices",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Cascade from article to device rows. For example, deleting the article with Id 5
            // removes all ElServiceArticleDevices rows with ServiceArticleId 5 in the same
            // statement.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleDevices_ElServiceArticles_ServiceArticleId",
                table: "ElServiceArticleDevices",
                column: "ServiceArticleId",
                principalTable: "ElServiceArticles",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // No onDelete is passed, so this key gets NoAction. A MainUsers row still named in
            // UpdatedById cannot be deleted, and the device row itself is never removed through
            // this key.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleDevices_MainUsers_UpdatedById",
                table: "ElServiceArticleDevices",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // SellFactorId also gets the NoAction default. A TrSellFactors row that a device row
            // still references blocks its own deletion instead of cascading.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleDevices_TrSellFactors_SellFactorId",
                table: "ElServiceArticleDevices",
                column: "SellFactorId",
                principalTable: "TrSellFactors",
                principalColumn: "Id");

            // This key from product rows to their article keeps NoAction, unlike the matching key
            // on ElServiceArticleDevices. An article that still has ElServiceArticleProducts rows
            // cannot be deleted until those rows are removed first. Because the check covers the
            // whole statement, the device-row cascade for that article does not happen either.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleProducts_ElServiceArticles_ServiceArticleId",
                table: "ElServiceArticleProducts",
                column: "ServiceArticleId",
                principalTable: "ElServiceArticles",
                principalColumn: "Id");

            // The UpdatedById key on product rows keeps NoAction, like the one on device rows.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleProducts_MainUsers_UpdatedById",
                table: "ElServiceArticleProducts",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Deleting a TrProducts row now removes every ElServiceArticleProducts row whose
            // ProductId points at it.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleProducts_TrProducts_ProductId",
                table: "ElServiceArticleProducts",
                column: "ProductId",
                principalTable: "TrProducts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Deleting a TrUnits row cascades through UnitId in the same way.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleProducts_TrUnits_UnitId",
                table: "ElServiceArticleProducts",
                column: "UnitId",
                principalTable: "TrUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Deleting a TrWarehouses row cascades through WarehouseId in the same way.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleProducts_TrWarehouses_WarehouseId",
                table: "ElServiceArticleProducts",
                column: "WarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Deleting an ElServices row removes its ElServiceArticles rows. Through the cascading
            // ServiceArticleId key it also removes their ElServiceArticleDevices rows. If any of
            // those articles still has product rows, the NoAction key on ElServiceArticleProducts
            // makes the whole delete fail.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticles_ElServices_ServiceId",
                table: "ElServiceArticles",
                column: "ServiceId",
                principalTable: "ElServices",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Deleting a FloatPersons row cascades through CustomerId to that customer's articles.
            // From there it reaches their device rows, subject to the same product-row condition.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticles_FloatPersons_CustomerId",
                table: "ElServiceArticles",
                column: "CustomerId",
                principalTable: "FloatPersons",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // UpdatedById on articles keeps NoAction, so none of the three UpdatedById keys lets a
            // user deletion remove rows from these tables.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticles_MainUsers_UpdatedById",
                table: "ElServiceArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // SellFactorId on articles also keeps NoAction, matching the SellFactorId key on
            // device rows.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticles_TrSellFactors_SellFactorId",
                table: "ElServiceArticles",
                column: "SellFactorId",
                principalTable: "TrSellFactors",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back follows the same shape as Up: all thirteen constraints are dropped here
            // before any is re-added, so the shared names are free.
            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleDevices_ElPersonDevices_DeviceId",
                table: "ElServiceArticleDevices");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleDevices_ElServiceArticles_ServiceArticleId",
                table: "ElServiceArticleDevices");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleDevices_MainUsers_UpdatedById",
                table: "ElServiceArticleDevices");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleDevices_TrSellFactors_SellFactorId",
                table: "ElServiceArticleDevices");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleProducts_ElServiceArticles_ServiceArticleId",
                table: "ElServiceArticleProducts");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleProducts_MainUsers_UpdatedById",
                table: "ElServiceArticleProducts");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleProducts_TrProducts_ProductId",
                table: "ElServiceArticleProducts");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleProducts_TrUnits_UnitId",
                table: "ElServiceArticleProducts");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticleProducts_TrWarehouses_WarehouseId",
                table: "ElServiceArticleProducts");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticles_ElServices_ServiceId",
                table: "ElServiceArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticles_FloatPersons_CustomerId",
                table: "ElServiceArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticles_MainUsers_UpdatedById",
                table: "ElServiceArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_ElServiceArticles_TrSellFactors_SellFactorId",
                table: "ElServiceArticles");

            // Every key is restored with Restrict, including the six that Up left without an
            // explicit rule. After a rollback, no delete on ElPersonDevices, ElServices,
            // FloatPersons, TrProducts, TrUnits or TrWarehouses cascades into these tables. A
            // principal row that still has dependents cannot be deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleDevices_ElPersonDevices_DeviceId",
                table: "ElServiceArticleDevices",
                column: "DeviceId",
                principalTable: "ElPersonDevices",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleDevices_ElServiceArticles_ServiceArticleId",
                table: "ElServiceArticleDevices",
                column: "ServiceArticleId",
                principalTable: "ElServiceArticles",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // The user and sell-factor keys also get Restrict explicitly here, even though Up
            // leaves them at the default.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleDevices_MainUsers_UpdatedById",
                table: "ElServiceArticleDevices",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleDevices_TrSellFactors_SellFactorId",
                table: "ElServiceArticleDevices",
                column: "SellFactorId",
                principalTable: "TrSellFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // With Restrict on both article links, deleting an article needs its device rows and
            // product rows removed first.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleProducts_ElServiceArticles_ServiceArticleId",
                table: "ElServiceArticleProducts",
                column: "ServiceArticleId",
                principalTable: "ElServiceArticles",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleProducts_MainUsers_UpdatedById",
                table: "ElServiceArticleProducts",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // The product, unit and warehouse links go back from Cascade to Restrict. Deleting one
            // of those principals now fails while article-product rows still point at it.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleProducts_TrProducts_ProductId",
                table: "ElServiceArticleProducts",
                column: "ProductId",
                principalTable: "TrProducts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleProducts_TrUnits_UnitId",
                table: "ElServiceArticleProducts",
                column: "UnitId",
                principalTable: "TrUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticleProducts_TrWarehouses_WarehouseId",
                table: "ElServiceArticleProducts",
                column: "WarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // The article's links to ElServices and FloatPersons are restored to Restrict.
            // Deleting a service or a customer no longer removes any articles.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticles_ElServices_ServiceId",
                table: "ElServiceArticles",
                column: "ServiceId",
                principalTable: "ElServices",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticles_FloatPersons_CustomerId",
                table: "ElServiceArticles",
                column: "CustomerId",
                principalTable: "FloatPersons",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticles_MainUsers_UpdatedById",
                table: "ElServiceArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // This is the last of the thirteen re-adds. After it, every constraint dropped above
            // exists again under its original name.
            migrationBuilder.AddForeignKey(
                name: "FK_ElServiceArticles_TrSellFactors_SellFactorId",
                table: "ElServiceArticles",
                column: "SellFactorId",
                principalTable: "TrSellFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
