/*
 * An Entity Framework Core migration that moves the foreign key on AkSurgeryCounterItems from
 * AkSurgery to AkPreSurgeryTasks by renaming the SurgeryId column and its index. It also adds a
 * non-null int CheckoutType column to AkSurgeryReceives. Down applies the opposite steps in
 * mirrored order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230825125316_ak_surgery_counter_2")]
    public partial class ak_surgery_counter_2 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The key must be dropped before its column is renamed and pointed at another table.
            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgeryCounterItems_AkSurgery_SurgeryId",
                table: "AkSurgeryCounterItems");

            // Renaming keeps the stored ids as they are, so the key added last checks each one
            // against AkPreSurgeryTasks instead of AkSurgery.
            migrationBuilder.RenameColumn(
                name: "SurgeryId",
                table: "AkSurgeryCounterItems",
                newName: "PreSurgeryTaskId");

            migrationBuilder.RenameIndex(
                name: "IX_AkSurgeryCounterItems_SurgeryId",
                table: "AkSurgeryCounterItems",
                newName: "IX_AkSurgeryCounterItems_PreSurgeryTaskId");

            // Existing rows receive 0, since the column cannot be null.
            migrationBuilder.AddColumn<int>(
                name: "CheckoutType",
                table: "AkSurgeryReceives",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // With Restrict, a pre-surgery task cannot be deleted while counter items still
            // reference it.
            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgeryCounterItems_AkPreSurgeryTasks_PreSurgeryTaskId",
                table: "AkSurgeryCounterItems",
                column: "PreSurgeryTaskId",
                principalTable: "AkPreSurgeryTasks",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The new key goes first so the column can be renamed back.
            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgeryCounterItems_AkPreSurgeryTasks_PreSurgeryTaskId",
                table: "AkSurgeryCounterItems");

            // Dropping the column discards every stored CheckoutType value.
            migrationBuilder.DropColumn(
                name: "CheckoutType",
                table: "AkSurgeryReceives");

            migrationBuilder.RenameColumn(
                name: "PreSurgeryTaskId",
                table: "AkSurgeryCounterItems",
                newName: "SurgeryId");

            migrationBuilder.RenameIndex(
                name: "IX_AkSurgeryCounterItems_PreSurgeryTaskId",
                table: "AkSurgeryCounterItems",
                newName: "IX_AkSurgeryCounterItems_SurgeryId");

            // Restoring the old key requires the stored ids to exist in AkSurgery again.
            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgeryCounterItems_AkSurgery_SurgeryId",
                table: "AkSurgeryCounterItems",
                column: "SurgeryId",
                principalTable: "AkSurgery",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
