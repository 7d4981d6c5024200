/*
 * Schema migration that adds a nullable ReceivedChequeId column to ExPaymentArticles and switches
 * both foreign keys on TrWarehouseAccess from Restrict to Cascade delete. EF Core runs Up when
 * applying it and Down when reverting, and Down restores the earlier schema step by step.
 */
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220924124301_payment_received_cheque")]
    public partial class payment_received_cheque : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each foreign key is dropped before being re-added under the same name, because a
            // constraint's delete rule can't be changed in place and the name would clash.
            migrationBuilder.DropForeignKey(
                name: "FK_TrWarehouseAccess_MainUsers_UserId",
                table: "TrWarehouseAccess");

            migrationBuilder.DropForeignKey(
                name: "FK_TrWarehouseAccess_TrWarehouses_WarehouseId",
                table: "TrWarehouseAccess");

            // Nullable, so existing rows get NULL and no default value is needed. Only the column
            // is added: no foreign key or index is created for it here.
            migrationBuilder.AddColumn<int>(
                name: "ReceivedChequeId",
                table: "ExPaymentArticles",
                type: "int",
                nullable: true);

            // With Cascade, deleting a MainUsers row also deletes every TrWarehouseAccess row
            // whose UserId points to it.
            migrationBuilder.AddForeignKey(
                name: "FK_TrWarehouseAccess_MainUsers_UserId",
                table: "TrWarehouseAccess",
                column: "UserId",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_TrWarehouseAccess_TrWarehouses_WarehouseId",
                table: "TrWarehouseAccess",
                column: "WarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Same order as Up: drop both keys, change the column, re-add both keys.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_TrWarehouseAccess_MainUsers_UserId",
                table: "TrWarehouseAccess");

            migrationBuilder.DropForeignKey(
                name: "FK_TrWarehouseAccess_TrWarehouses_WarehouseId",
                table: "TrWarehouseAccess");

            // Dropping the column discards any ReceivedChequeId values stored since Up ran.
            migrationBuilder.DropColumn(
                name: "ReceivedChequeId",
                table: "ExPaymentArticles");

            // Restrict blocks deleting a user or warehouse while any TrWarehouseAccess row still
            // references it.
            migrationBuilder.AddForeignKey(
                name: "FK_TrWarehouseAccess_MainUsers_UserId",
                table: "TrWarehouseAccess",
                column: "UserId",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_TrWarehouseAccess_TrWarehouses_WarehouseId",
                table: "TrWarehouseAccess",
                column: "WarehouseId",
                principalTable: "TrWarehouses",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
