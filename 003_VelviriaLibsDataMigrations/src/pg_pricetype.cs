/*
 * Links each FloatGroups row to an optional TrPriceTypes row through a new PriceTypeId column, and
 * Down undoes those steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230331090338_pg_pricetype")]
    public partial class pg_pricetype : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in FloatGroups get null and the column can be added
            // without a default value.
            migrationBuilder.AddColumn<int>(
                name: "PriceTypeId",
                table: "FloatGroups",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_FloatGroups_PriceTypeId",
                table: "FloatGroups",
                column: "PriceTypeId");

            // Restrict makes deleting a TrPriceTypes row fail while any FloatGroups row still
            // points at it; rows holding null are not checked.
            migrationBuilder.AddForeignKey(
                name: "FK_FloatGroups_TrPriceTypes_PriceTypeId",
                table: "FloatGroups",
                column: "PriceTypeId",
                principalTable: "TrPriceTypes",
                principalColumn: "Id",
                onUpdate: ReferentialAction.NoAction,
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key is dropped first because the index and column below cannot be removed while
            // the constraint still depends on them.
            migrationBuilder.DropForeignKey(
                name: "FK_FloatGroups_TrPriceTypes_PriceTypeId",
                table: "FloatGroups");

            migrationBuilder.DropIndex(
                name: "IX_FloatGroups_PriceTypeId",
                table: "FloatGroups");

            migrationBuilder.DropColumn(
                name: "PriceTypeId",
                table: "FloatGroups");
        }
    }
}
