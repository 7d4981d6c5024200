/*
 * Adds a non-null Discount amount to the TrPreOrders and TrBuyRequests tables and changes the
 * delete behavior of the six foreign keys on their article tables. Up switches those keys from
 * Restrict to Cascade, and Down switches them back. Both methods follow the same order: drop the
 * six constraints, change the Discount columns, then recreate the constraints under their old
 * names with the new delete rule.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220414124510_preOrdersTables")]
    public partial class preOrdersTables : Migration
    {
        /// <summary>
        /// Every change here runs as one ordered script, so a failure partway leaves the schema in
        /// whatever state the database's transaction handling allows.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A foreign key's delete rule cannot be altered in place, so each constraint is
            // dropped and recreated. The drop must come first, because recreating it under the
            // same name while it still exists would fail.
            migrationBuilder.DropForeignKey(
                name: "FK_TrBuyRequestArticles_TrBuyRequests_RequestId",
                table: "TrBuyRequestArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrBuyRequestArticles_TrProducts_ProductId",
                table: "TrBuyRequestArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrBuyRequestArticles_TrUnits_UnitId",
                table: "TrBuyRequestArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrPreOrderArticles_TrPreOrders_PreOrderId",
                table: "TrPreOrderArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrPreOrderArticles_TrProducts_ProductId",
                table: "TrPreOrderArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrPreOrderArticles_TrUnits_UnitId",
                table: "TrPreOrderArticles");

            // Being non-null with a default of 0 lets the column be added to a table that already
            // holds rows, and each existing pre-order gets 0. DECIMAL(18,2) keeps two decimal
            // places and at most 16 digits before the point.
            migrationBuilder.AddColumn<decimal>(
                name: "Discount",
                table: "TrPreOrders",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);

            // Existing buy requests likewise start with a Discount of 0.
            migrationBuilder.AddColumn<decimal>(
                name: "Discount",
                table: "TrBuyRequests",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);

            // With Cascade, deleting a buy request also deletes all of its TrBuyRequestArticles
            // rows instead of being refused.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyRequestArticles_TrBuyRequests_RequestId",
                table: "TrBuyRequestArticles",
                column: "RequestId",
                principalTable: "TrBuyRequests",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Deleting a product now removes every buy-request article that references it, even
            // when those articles belong to other, still-existing requests.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyRequestArticles_TrProducts_ProductId",
                table: "TrBuyRequestArticles",
                column: "ProductId",
                principalTable: "TrProducts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Deleting a unit also cascades into buy-request articles.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyRequestArticles_TrUnits_UnitId",
                table: "TrBuyRequestArticles",
                column: "UnitId",
                principalTable: "TrUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Deleting a pre-order now takes its TrPreOrderArticles rows with it.
            migrationBuilder.AddForeignKey(
                name: "FK_TrPreOrderArticles_TrPreOrders_PreOrderId",
                table: "TrPreOrderArticles",
                column: "PreOrderId",
                principalTable: "TrPreOrders",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // A product delete cascades into pre-order articles as well as buy-request articles.
            migrationBuilder.AddForeignKey(
                name: "FK_TrPreOrderArticles_TrProducts_ProductId",
                table: "TrPreOrderArticles",
                column: "ProductId",
                principalTable: "TrProducts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // The same cascade applies from units to pre-order articles.
            migrationBuilder.AddForeignKey(
                name: "FK_TrPreOrderArticles_TrUnits_UnitId",
                table: "TrPreOrderArticles",
                column: "UnitId",
                principalTable: "TrUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Reverts Up using the same drop-then-recreate order, with the keys restored to Restrict.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_TrBuyRequestArticles_TrBuyRequests_RequestId",
                table: "TrBuyRequestArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrBuyRequestArticles_TrProducts_ProductId",
                table: "TrBuyRequestArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrBuyRequestArticles_TrUnits_UnitId",
                table: "TrBuyRequestArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrPreOrderArticles_TrPreOrders_PreOrderId",
                table: "TrPreOrderArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrPreOrderArticles_TrProducts_ProductId",
                table: "TrPreOrderArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrPreOrderArticles_TrUnits_UnitId",
                table: "TrPreOrderArticles");

            // Dropping the column discards every stored discount value. Running Up again refills
            // both tables with 0, not with the old values.
            migrationBuilder.DropColumn(
                name: "Discount",
                table: "TrPreOrders");

            migrationBuilder.DropColumn(
                name: "Discount",
                table: "TrBuyRequests");

            // With Restrict, deleting a buy request, product or unit fails while any article row
            // still references it, so the articles have to be deleted first.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyRequestArticles_TrBuyRequests_RequestId",
                table: "TrBuyRequestArticles",
                column: "RequestId",
                principalTable: "TrBuyRequests",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyRequestArticles_TrProducts_ProductId",
                table: "TrBuyRequestArticles",
                column: "ProductId",
                principalTable: "TrProducts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyRequestArticles_TrUnits_UnitId",
                table: "TrBuyRequestArticles",
                column: "UnitId",
                principalTable: "TrUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_TrPreOrderArticles_TrPreOrders_PreOrderId",
                table: "TrPreOrderArticles",
                column: "PreOrderId",
                principalTable: "TrPreOrders",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_TrPreOrderArticles_TrProducts_ProductId",
                table: "TrPreOrderArticles",
                column: "ProductId",
                principalTable: "TrProducts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_TrPreOrderArticles_TrUnits_UnitId",
                table: "TrPreOrderArticles",
                column: "UnitId",
                principalTable: "TrUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
