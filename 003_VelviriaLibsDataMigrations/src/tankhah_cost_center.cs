/*
 * Migration that adds two nullable int columns, CostCenterGroupId and CostCenterItemId, to
 * AccTankhah, indexes each one, and ties them by foreign key to the Id columns of FloatGroups and
 * FloatItems. Up builds columns, then indexes, then keys. Down removes the same objects in
 * reverse.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations {
    [DbContext(typeof(DatabaseContext))]
    [Migration("20221119090435_tankhah_cost_center")]
    public partial class tankhah_cost_center : Migration {
        protected override void Up(MigrationBuilder migrationBuilder) {
            // Nullable, so rows already in AccTankhah take NULL here and no default value is
            // needed for existing data.
            migrationBuilder.AddColumn<int>(
                name: "CostCenterGroupId",
                table: "AccTankhah",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "CostCenterItemId",
                table: "AccTankhah",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_AccTankhah_CostCenterGroupId",
                table: "AccTankhah",
                column: "CostCenterGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_AccTankhah_CostCenterItemId",
                table: "AccTankhah",
                column: "CostCenterItemId");

            // Restrict makes the database refuse to delete a FloatGroups row while any AccTankhah
            // row still points at it. The FloatItems key below behaves the same way.
            migrationBuilder.AddForeignKey(
                name: "FK_AccTankhah_FloatGroups_CostCenterGroupId",
                table: "AccTankhah",
                column: "CostCenterGroupId",
                principalTable: "FloatGroups",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AccTankhah_FloatItems_CostCenterItemId",
                table: "AccTankhah",
                column: "CostCenterItemId",
                principalTable: "FloatItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        protected override void Down(MigrationBuilder migrationBuilder) {
            // Foreign keys go first, then indexes, then columns. A column cannot be dropped while
            // a constraint or index still uses it.
            migrationBuilder.DropForeignKey(
                name: "FK_AccTankhah_FloatGroups_CostCenterGroupId",
                table: "AccTankhah");

            migrationBuilder.DropForeignKey(
                name: "FK_AccTankhah_FloatItems_CostCenterItemId",
                table: "AccTankhah");

            migrationBuilder.DropIndex(
                name: "IX_AccTankhah_CostCenterGroupId",
                table: "AccTankhah");

            migrationBuilder.DropIndex(
                name: "IX_AccTankhah_CostCenterItemId",
                table: "AccTankhah");

            migrationBuilder.DropColumn(
                name: "CostCenterGroupId",
                table: "AccTankhah");

            migrationBuilder.DropColumn(
                name: "CostCenterItemId",
                table: "AccTankhah");
        }
    }
}
