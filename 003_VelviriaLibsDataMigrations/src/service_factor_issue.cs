/*
 * An EF Core migration that repoints TrSellServiceFactors.ServiceFactorId from TrServices to
 * TrServiceFactors and adds a nullable TrServices.SellServiceFactorId key to TrSellServiceFactors.
 * It also changes which ServiceFactorId indexes are unique. Up drops the old key and indexes
 * before rebuilding them. Down undoes each step and restores the key to TrServices.
 */
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240518125352_service_factor_issue")]
    public partial class service_factor_issue : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The constraint that targets TrServices is removed here so that ServiceFactorId can
            // be pointed at TrServiceFactors at the second-to-last step of Up.
            migrationBuilder.DropForeignKey(
                name: "FK_TrSellServiceFactors_TrServices_ServiceFactorId",
                table: "TrSellServiceFactors");

            // Down shows this index was unique. It is rebuilt below without uniqueness, so many
            // sell rows can share one ServiceFactorId.
            migrationBuilder.DropIndex(
                name: "IX_TrSellServiceFactors_ServiceFactorId",
                table: "TrSellServiceFactors");

            // It is rebuilt below as a filtered unique index.
            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_ServiceFactorId",
                table: "AccDocReferences");

            // The column is nullable so that existing TrServices rows stay valid without a value,
            // and the foreign key added at the end of Up accepts those nulls.
            migrationBuilder.AddColumn<int>(
                name: "SellServiceFactorId",
                table: "TrServices",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_TrServices_SellServiceFactorId",
                table: "TrServices",
                column: "SellServiceFactorId");

            migrationBuilder.CreateIndex(
                name: "IX_TrSellServiceFactors_ServiceFactorId",
                table: "TrSellServiceFactors",
                column: "ServiceFactorId");

            // The filter allows at most one AccDocReferences row per non-null ServiceFactorId,
            // while any number of rows may hold NULL.
            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_ServiceFactorId",
                table: "AccDocReferences",
                column: "ServiceFactorId",
                unique: true,
                filter: "[ServiceFactorId] IS NOT NULL");

            // With Restrict, deleting a TrServiceFactors row fails while any TrSellServiceFactors
            // row still references it.
            migrationBuilder.AddForeignKey(
                name: "FK_TrSellServiceFactors_TrServiceFactors_ServiceFactorId",
                table: "TrSellServiceFactors",
                column: "ServiceFactorId",
                principalTable: "TrServiceFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // This key is added only after its column and index exist.
            migrationBuilder.AddForeignKey(
                name: "FK_TrServices_TrSellServiceFactors_SellServiceFactorId",
                table: "TrServices",
                column: "SellServiceFactorId",
                principalTable: "TrSellServiceFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Both new keys are dropped first because they depend on the indexes and column
            // removed next.
            migrationBuilder.DropForeignKey(
                name: "FK_TrSellServiceFactors_TrServiceFactors_ServiceFactorId",
                table: "TrSellServiceFactors");

            migrationBuilder.DropForeignKey(
                name: "FK_TrServices_TrSellServiceFactors_SellServiceFactorId",
                table: "TrServices");

            migrationBuilder.DropIndex(
                name: "IX_TrServices_SellServiceFactorId",
                table: "TrServices");

            migrationBuilder.DropIndex(
                name: "IX_TrSellServiceFactors_ServiceFactorId",
                table: "TrSellServiceFactors");

            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_ServiceFactorId",
                table: "AccDocReferences");

            // Any SellServiceFactorId values written since Up are lost here.
            migrationBuilder.DropColumn(
                name: "SellServiceFactorId",
                table: "TrServices");

            // Restoring uniqueness fails if two rows now share a ServiceFactorId.
            migrationBuilder.CreateIndex(
                name: "IX_TrSellServiceFactors_ServiceFactorId",
                table: "TrSellServiceFactors",
                column: "ServiceFactorId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_ServiceFactorId",
                table: "AccDocReferences",
                column: "ServiceFactorId");

            // Every existing ServiceFactorId must match a TrServices Id, or creating this
            // constraint fails.
            migrationBuilder.AddForeignKey(
                name: "FK_TrSellServiceFactors_TrServices_ServiceFactorId",
                table: "TrSellServiceFactors",
                column: "ServiceFactorId",
                principalTable: "TrServices",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
