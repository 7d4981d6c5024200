/*
 * Migrates the schema between two states of the AkTurns and AkSurgery tables. Up adds a nullable
 * RefSurgeryId column to AkTurns with an index and a key to AkSurgery, so each table now
 * references the other. Up also makes the existing TurnId key cascade deletes. Down undoes these
 * steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20231125090735_ak_postup")]
    public partial class ak_postup : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The TurnId key is dropped here and re-added below with Cascade, because a key's
            // delete action can only change by recreating the key.
            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgery_AkTurns_TurnId",
                table: "AkSurgery");

            // The column is nullable so that existing turn rows, which have no surgery yet, stay
            // valid.
            migrationBuilder.AddColumn<int>(
                name: "RefSurgeryId",
                table: "AkTurns",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_AkTurns_RefSurgeryId",
                table: "AkTurns",
                column: "RefSurgeryId");

            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgery_AkTurns_TurnId",
                table: "AkSurgery",
                column: "TurnId",
                principalTable: "AkTurns",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // With no onDelete given, this key uses NoAction, so deleting a surgery that a turn
            // still references fails until RefSurgeryId is cleared.
            migrationBuilder.AddForeignKey(
                name: "FK_AkTurns_AkSurgery_RefSurgeryId",
                table: "AkTurns",
                column: "RefSurgeryId",
                principalTable: "AkSurgery",
                principalColumn: "Id");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Both keys are dropped before the index and column, since a column can't be dropped
            // while a key or index uses it.
            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgery_AkTurns_TurnId",
                table: "AkSurgery");

            migrationBuilder.DropForeignKey(
                name: "FK_AkTurns_AkSurgery_RefSurgeryId",
                table: "AkTurns");

            migrationBuilder.DropIndex(
                name: "IX_AkTurns_RefSurgeryId",
                table: "AkTurns");

            migrationBuilder.DropColumn(
                name: "RefSurgeryId",
                table: "AkTurns");

            // This re-adds the TurnId key with Restrict instead of the Cascade that Up set.
            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgery_AkTurns_TurnId",
                table: "AkSurgery",
                column: "TurnId",
                principalTable: "AkTurns",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
