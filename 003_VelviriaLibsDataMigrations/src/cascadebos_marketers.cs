/*
 * An Entity Framework Core migration that changes the delete rule of the three foreign keys on
 * TrBackOfSellMarketers, which point at TrBackOfSells, TrMarketerGroups and TrMarketers. Up
 * switches them from Restrict to Cascade, and Down switches them back, each by dropping and
 * re-adding the same named constraints.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations {
    [DbContext(typeof(DatabaseContext))]
    [Migration("20221031132627_cascade-bos_marketers")]
    public partial class cascadebos_marketers : Migration {
        /// <summary>
        /// Each constraint is dropped before it is added again because a foreign key's delete rule
        /// cannot be altered in place, and adding one whose name already exists would fail.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder) {
            migrationBuilder.DropForeignKey("FK_TrBackOfSellMarketers_TrBackOfSells_BackOfSellId", "TrBackOfSellMarketers");

            migrationBuilder.DropForeignKey("FK_TrBackOfSellMarketers_TrMarketerGroups_MarketerGroupId", "TrBackOfSellMarketers");

            migrationBuilder.DropForeignKey("FK_TrBackOfSellMarketers_TrMarketers_MarketerId", "TrBackOfSellMarketers");

            // With Cascade, deleting a back-of-sell, marketer group or marketer row also deletes
            // every TrBackOfSellMarketers row that refers to it.
            migrationBuilder.AddForeignKey("FK_TrBackOfSellMarketers_TrBackOfSells_BackOfSellId", "TrBackOfSellMarketers", "BackOfSellId", "TrBackOfSells", principalColumn: "Id", onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey("FK_TrBackOfSellMarketers_TrMarketerGroups_MarketerGroupId", "TrBackOfSellMarketers", "MarketerGroupId", "TrMarketerGroups", principalColumn: "Id", onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey("FK_TrBackOfSellMarketers_TrMarketers_MarketerId", "TrBackOfSellMarketers", "MarketerId", "TrMarketers", principalColumn: "Id", onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Down restores Restrict in the same drop-then-add order, so deleting a parent row that
        /// still has linked TrBackOfSellMarketers rows is rejected again.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder) {
            migrationBuilder.DropForeignKey("FK_TrBackOfSellMarketers_TrBackOfSells_BackOfSellId", "TrBackOfSellMarketers");

            migrationBuilder.DropForeignKey("FK_TrBackOfSellMarketers_TrMarketerGroups_MarketerGroupId", "TrBackOfSellMarketers");

            migrationBuilder.DropForeignKey("FK_TrBackOfSellMarketers_TrMarketers_MarketerId", "TrBackOfSellMarketers");

            migrationBuilder.AddForeignKey("FK_TrBackOfSellMarketers_TrBackOfSells_BackOfSellId", "TrBackOfSellMarketers", "BackOfSellId", "TrBackOfSells", principalColumn: "Id", onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey("FK_TrBackOfSellMarketers_TrMarketerGroups_MarketerGroupId", "TrBackOfSellMarketers", "MarketerGroupId", "TrMarketerGroups", principalColumn: "Id", onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey("FK_TrBackOfSellMarketers_TrMarketers_MarketerId", "TrBackOfSellMarketers", "MarketerId", "TrMarketers", principalColumn: "Id", onDelete: ReferentialAction.Restrict);
        }
    }
}
