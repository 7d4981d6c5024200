using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230519144301_caldalin_charge_3")]
    public partial class caldalin_charge_3 : Migration
    {
        /// <summary>
        /// Changes both links from CaldalinChargePersons to their parents so deleting a parent row
        /// removes its linked rows instead of failing.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A foreign key's delete rule can't be altered in place, so each constraint is dropped
            // and re-added under the same name; both drops come before the adds.
            migrationBuilder.DropForeignKey(
                name: "FK_CaldalinChargePersons_FloatItems_FloatItemId",
                table: "CaldalinChargePersons");

            migrationBuilder.DropForeignKey(
                name: "FK_CaldalinChargePersons_CaldalinCharges_ChargeId",
                table: "CaldalinChargePersons");

            // With Cascade, deleting a FloatItems row also deletes every CaldalinChargePersons row
            // whose FloatItemId points to it.
            migrationBuilder.AddForeignKey(
                name: "FK_CaldalinChargePersons_FloatItems_FloatItemId",
                table: "CaldalinChargePersons",
                column: "FloatItemId",
                principalTable: "FloatItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_CaldalinChargePersons_CaldalinCharges_ChargeId",
                table: "CaldalinChargePersons",
                column: "ChargeId",
                principalTable: "CaldalinCharges",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Restores Restrict on both keys, so deleting a charge or float item fails while any
        /// CaldalinChargePersons row still references it.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_CaldalinChargePersons_FloatItems_FloatItemId",
                table: "CaldalinChargePersons");

            migrationBuilder.DropForeignKey(
                name: "FK_CaldalinChargePersons_CaldalinCharges_ChargeId",
                table: "CaldalinChargePersons");

            migrationBuilder.AddForeignKey(
                name: "FK_CaldalinChargePersons_FloatItems_FloatItemId",
                table: "CaldalinChargePersons",
                column: "FloatItemId",
                principalTable: "FloatItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_CaldalinChargePersons_CaldalinCharges_ChargeId",
                table: "CaldalinChargePersons",
                column: "ChargeId",
                principalTable: "CaldalinCharges",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
