/*
 * Adds two optional references from TrUserCashierSettings rows to the FloatGroups and FloatItems
 * tables. Up adds each nullable int column, indexes it, and then ties it to the Id of its target
 * table with a foreign key. Down removes the same objects in reverse order: constraints, then
 * indexes, then columns.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20221116135644_cashier_settings_shobe_float")]
    public partial class cashier_settings_shobe_float : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing rows receive NULL and no default value is
            // needed.
            migrationBuilder.AddColumn<int>(
                name: "ShobePersonGroupId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "ShobePersonId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            // Each foreign key column gets its own index, which speeds up joins on the referenced
            // id and the constraint checks.
            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_ShobePersonGroupId",
                table: "TrUserCashierSettings",
                column: "ShobePersonGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_ShobePersonId",
                table: "TrUserCashierSettings",
                column: "ShobePersonId");

            // No onDelete is given, so the referential action is NoAction. Deleting a FloatGroups
            // row fails while any settings row still points at it.
            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_FloatGroups_ShobePersonGroupId",
                table: "TrUserCashierSettings",
                column: "ShobePersonGroupId",
                principalTable: "FloatGroups",
                principalColumn: "Id");

            // ShobePersonId points at FloatItems, while ShobePersonGroupId points at FloatGroups.
            // The same no-action delete rule applies.
            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_FloatItems_ShobePersonId",
                table: "TrUserCashierSettings",
                column: "ShobePersonId",
                principalTable: "FloatItems",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraints are dropped first because the columns cannot be dropped while a
            // foreign key still uses them.
            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_FloatGroups_ShobePersonGroupId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_FloatItems_ShobePersonId",
                table: "TrUserCashierSettings");

            // Each index must be removed before its column is dropped.
            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_ShobePersonGroupId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_ShobePersonId",
                table: "TrUserCashierSettings");

            // Dropping the columns discards any ids stored in them, so rolling back loses those
            // values.
            migrationBuilder.DropColumn(
                name: "ShobePersonGroupId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "ShobePersonId",
                table: "TrUserCashierSettings");
        }
    }
}
