/*
 * Updates the schema so that account document references no longer link to ArgOffsets, and gives
 * ArgonCommissions a required CommissionType. Up applies the change and Down rebuilds the earlier
 * shape; neither method copies any data.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240612133529_argon_commissions")]
    public partial class argon_commissions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The foreign key goes first because it depends on ArgonOffsetId, which is dropped
            // below.
            migrationBuilder.DropForeignKey(
                name: "FK_AccDocReferences_ArgOffsets_ArgonOffsetId",
                table: "AccDocReferences");

            // The unique filtered index is dropped and then recreated under the same name without
            // uniqueness, so several references can now share one commission.
            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_ArgonCommissionId",
                table: "AccDocReferences");

            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_ArgonOffsetId",
                table: "AccDocReferences");

            // Any stored offset links are discarded here, and Down brings the column back with
            // every row null.
            migrationBuilder.DropColumn(
                name: "ArgonOffsetId",
                table: "AccDocReferences");

            // Existing commission rows receive 0, because a non-null column needs a value for rows
            // already present.
            migrationBuilder.AddColumn<int>(
                name: "CommissionType",
                table: "ArgonCommissions",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_ArgonCommissionId",
                table: "AccDocReferences",
                column: "ArgonCommissionId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The non-unique index must be removed before its unique namesake is created below, or
            // the two names would clash.
            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_ArgonCommissionId",
                table: "AccDocReferences");

            migrationBuilder.DropColumn(
                name: "CommissionType",
                table: "ArgonCommissions");

            migrationBuilder.AddColumn<int>(
                name: "ArgonOffsetId",
                table: "AccDocReferences",
                type: "int",
                nullable: true);

            // A filtered unique index allows any number of NULLs, while each non-null commission
            // id can appear at most once.
            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_ArgonCommissionId",
                table: "AccDocReferences",
                column: "ArgonCommissionId",
                unique: true,
                filter: "[ArgonCommissionId] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_ArgonOffsetId",
                table: "AccDocReferences",
                column: "ArgonOffsetId",
                unique: true,
                filter: "[ArgonOffsetId] IS NOT NULL");

            // The foreign key is added last because it needs the column, and it has no cascade
            // options set.
            migrationBuilder.AddForeignKey(
                name: "FK_AccDocReferences_ArgOffsets_ArgonOffsetId",
                table: "AccDocReferences",
                column: "ArgonOffsetId",
                principalTable: "ArgOffsets",
                principalColumn: "Id");
        }
    }
}
