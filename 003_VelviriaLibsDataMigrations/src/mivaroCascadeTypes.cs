/*
 * Changes how two foreign keys behave on delete in an Entity Framework Core migration. Up makes
 * both cascade, and Down makes both Restrict, so a parent row that still has children can't be
 * deleted. Neither method changes a key in place. Each drops both keys by name and then adds them
 * back under the same names, so the drops must run first or the add would clash with the existing
 * constraint.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220419112655_mivaroCascadeTypes")]
    public partial class mivaroCascadeTypes : Migration
    {
        /// <summary>
        /// Switches both links to cascade, so deleting a TrSellFactors row deletes its
        /// MivaroSellFactorProps rows, and each of those deletes its MivaroSellFactorDaqiItems
        /// rows.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The key from the daqi items to the props is dropped first because the same name is
            // added again below, so it must not still exist.
            migrationBuilder.DropForeignKey(
                name: "FK_MivaroSellFactorDaqiItems_MivaroSellFactorProps_MivaroSellFactorPropId",
                table: "MivaroSellFactorDaqiItems");

            migrationBuilder.DropForeignKey(
                name: "FK_MivaroSellFactorProps_TrSellFactors_SellFactorId",
                table: "MivaroSellFactorProps");

            migrationBuilder.AddForeignKey(
                name: "FK_MivaroSellFactorDaqiItems_MivaroSellFactorProps_MivaroSellFactorPropId",
                table: "MivaroSellFactorDaqiItems",
                column: "MivaroSellFactorPropId",
                principalTable: "MivaroSellFactorProps",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // With both keys set to cascade, deleting one TrSellFactors row also removes rows two
            // tables down in the same statement.
            migrationBuilder.AddForeignKey(
                name: "FK_MivaroSellFactorProps_TrSellFactors_SellFactorId",
                table: "MivaroSellFactorProps",
                column: "SellFactorId",
                principalTable: "TrSellFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Reverses Up with the same drop-then-add order and puts back Restrict.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_MivaroSellFactorDaqiItems_MivaroSellFactorProps_MivaroSellFactorPropId",
                table: "MivaroSellFactorDaqiItems");

            migrationBuilder.DropForeignKey(
                name: "FK_MivaroSellFactorProps_TrSellFactors_SellFactorId",
                table: "MivaroSellFactorProps");

            migrationBuilder.AddForeignKey(
                name: "FK_MivaroSellFactorDaqiItems_MivaroSellFactorProps_MivaroSellFactorPropId",
                table: "MivaroSellFactorDaqiItems",
                column: "MivaroSellFactorPropId",
                principalTable: "MivaroSellFactorProps",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Under Restrict, a TrSellFactors row that has props can't be deleted until those
            // props are removed, and the same holds for props that still have daqi items.
            migrationBuilder.AddForeignKey(
                name: "FK_MivaroSellFactorProps_TrSellFactors_SellFactorId",
                table: "MivaroSellFactorProps",
                column: "SellFactorId",
                principalTable: "TrSellFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
