/*
 * Changes the delete behavior of the three foreign keys on AkTurnReceives by dropping and
 * recreating each one under the same name, since the migration builder has no in-place way to
 * change a key's delete action. Up makes deleting an AkTurns row, or the MainUsers row referenced
 * through UserId, remove the dependent AkTurnReceives rows. Down sets all three back to Restrict.
 * The attributes tie the migration to DatabaseContext and give the identifier that orders it among
 * the other migrations.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240304060930_solratix_cascade_turn_receives")]
    public partial class solratix_cascade_turn_receives : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // All three drops run before any add, because each recreated constraint reuses the
            // name of the one it replaces.
            migrationBuilder.DropForeignKey(
                name: "FK_AkTurnReceives_AkTurns_TurnId",
                table: "AkTurnReceives");

            migrationBuilder.DropForeignKey(
                name: "FK_AkTurnReceives_MainUsers_UpdatedById",
                table: "AkTurnReceives");

            migrationBuilder.DropForeignKey(
                name: "FK_AkTurnReceives_MainUsers_UserId",
                table: "AkTurnReceives");

            // With Cascade, deleting a turn deletes every receive row whose TurnId points at it.
            migrationBuilder.AddForeignKey(
                name: "FK_AkTurnReceives_AkTurns_TurnId",
                table: "AkTurnReceives",
                column: "TurnId",
                principalTable: "AkTurns",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // No onDelete is given, so the builder's default NoAction applies: deleting a user who
            // is still referenced as UpdatedById is refused rather than cascaded.
            migrationBuilder.AddForeignKey(
                name: "FK_AkTurnReceives_MainUsers_UpdatedById",
                table: "AkTurnReceives",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // With Cascade, deleting a user also deletes that user's receive rows.
            migrationBuilder.AddForeignKey(
                name: "FK_AkTurnReceives_MainUsers_UserId",
                table: "AkTurnReceives",
                column: "UserId",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down mirrors Up by dropping all three keys first, then recreating them with
            // Restrict.
            migrationBuilder.DropForeignKey(
                name: "FK_AkTurnReceives_AkTurns_TurnId",
                table: "AkTurnReceives");

            migrationBuilder.DropForeignKey(
                name: "FK_AkTurnReceives_MainUsers_UpdatedById",
                table: "AkTurnReceives");

            migrationBuilder.DropForeignKey(
                name: "FK_AkTurnReceives_MainUsers_UserId",
                table: "AkTurnReceives");

            migrationBuilder.AddForeignKey(
                name: "FK_AkTurnReceives_AkTurns_TurnId",
                table: "AkTurnReceives",
                column: "TurnId",
                principalTable: "AkTurns",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Here Restrict replaces the NoAction that Up leaves on this key, so rolling back
            // changes this column's rule as well.
            migrationBuilder.AddForeignKey(
                name: "FK_AkTurnReceives_MainUsers_UpdatedById",
                table: "AkTurnReceives",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AkTurnReceives_MainUsers_UserId",
                table: "AkTurnReceives",
                column: "UserId",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
