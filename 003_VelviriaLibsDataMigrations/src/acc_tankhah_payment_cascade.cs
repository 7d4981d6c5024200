/*
 * Changes the delete behaviour of the four foreign keys on AccTankhahPaymentMethodFloats by
 * dropping each constraint and re-adding it under the same name. Up re-creates the
 * PaymentMethodId, FloatGroupId and FloatItemId keys with cascade delete. It re-creates
 * UpdatedById with no explicit onDelete, so the library default of NoAction applies. Down drops
 * all four again and re-creates each with Restrict. The drops must come before the adds in both
 * methods, because a constraint name cannot be added while it still exists.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240311095106_acc_tankhah_payment_cascade")]
    public partial class acc_tankhah_payment_cascade : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The foreign key's delete rule cannot be altered in place, so each constraint is
            // removed here and re-added below with its new rule.
            migrationBuilder.DropForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_AccTankhahPaymentMethods_PaymentMethodId",
                table: "AccTankhahPaymentMethodFloats");

            migrationBuilder.DropForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_FloatGroups_FloatGroupId",
                table: "AccTankhahPaymentMethodFloats");

            migrationBuilder.DropForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_FloatItems_FloatItemId",
                table: "AccTankhahPaymentMethodFloats");

            // UpdatedById is dropped along with the other three even though Up adds it back
            // without cascade, because Down gives it Restrict and Up must replace that rule.
            migrationBuilder.DropForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_MainUsers_UpdatedById",
                table: "AccTankhahPaymentMethodFloats");

            // With cascade, deleting a row in AccTankhahPaymentMethods also deletes every float
            // row whose PaymentMethodId holds that Id.
            migrationBuilder.AddForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_AccTankhahPaymentMethods_PaymentMethodId",
                table: "AccTankhahPaymentMethodFloats",
                column: "PaymentMethodId",
                principalTable: "AccTankhahPaymentMethods",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // For example, deleting the FloatGroups row with Id 7 removes each float row with
            // FloatGroupId 7 rather than failing.
            migrationBuilder.AddForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_FloatGroups_FloatGroupId",
                table: "AccTankhahPaymentMethodFloats",
                column: "FloatGroupId",
                principalTable: "FloatGroups",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Cascade here means a float row is removed when either its payment method, its group
            // or its item is deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_FloatItems_FloatItemId",
                table: "AccTankhahPaymentMethodFloats",
                column: "FloatItemId",
                principalTable: "FloatItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // onDelete is omitted, so NoAction applies: deleting a referenced MainUsers row fails
            // while float rows still point at it, and the float rows are not removed.
            migrationBuilder.AddForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_MainUsers_UpdatedById",
                table: "AccTankhahPaymentMethodFloats",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down begins by dropping the same four names, since Up left them all in place.
            migrationBuilder.DropForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_AccTankhahPaymentMethods_PaymentMethodId",
                table: "AccTankhahPaymentMethodFloats");

            migrationBuilder.DropForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_FloatGroups_FloatGroupId",
                table: "AccTankhahPaymentMethodFloats");

            migrationBuilder.DropForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_FloatItems_FloatItemId",
                table: "AccTankhahPaymentMethodFloats");

            migrationBuilder.DropForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_MainUsers_UpdatedById",
                table: "AccTankhahPaymentMethodFloats");

            // Restrict makes deleting a referenced payment method fail while any float row
            // references it, which undoes the cascade from Up.
            migrationBuilder.AddForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_AccTankhahPaymentMethods_PaymentMethodId",
                table: "AccTankhahPaymentMethodFloats",
                column: "PaymentMethodId",
                principalTable: "AccTankhahPaymentMethods",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_FloatGroups_FloatGroupId",
                table: "AccTankhahPaymentMethodFloats",
                column: "FloatGroupId",
                principalTable: "FloatGroups",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_FloatItems_FloatItemId",
                table: "AccTankhahPaymentMethodFloats",
                column: "FloatItemId",
                principalTable: "FloatItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Down sets an explicit Restrict on UpdatedById, where Up had left the default
            // NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_AccTankhahPaymentMethodFloats_MainUsers_UpdatedById",
                table: "AccTankhahPaymentMethodFloats",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
