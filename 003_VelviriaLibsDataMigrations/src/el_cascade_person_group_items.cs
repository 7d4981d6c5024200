/*
 * Changes how deletes propagate through the three foreign keys on ElPersonGroupItems. Up drops
 * each key and re-adds it under the same name, so deleting a row in ElPersonGroups or FloatPersons
 * also deletes its items, while the UpdatedById key to MainUsers gets NoAction. Down runs the same
 * drop-then-add sequence and puts all three keys back to Restrict.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240905073219_el_cascade_person_group_items")]
    public partial class el_cascade_person_group_items : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A key's delete rule is changed by dropping and re-creating the key. All three drops
            // run before any add because the re-added keys reuse these exact names, which would
            // clash while the old constraints still exist.
            migrationBuilder.DropForeignKey(
                name: "FK_ElPersonGroupItems_ElPersonGroups_GroupId",
                table: "ElPersonGroupItems");

            migrationBuilder.DropForeignKey(
                name: "FK_ElPersonGroupItems_FloatPersons_PersonId",
                table: "ElPersonGroupItems");

            migrationBuilder.DropForeignKey(
                name: "FK_ElPersonGroupItems_MainUsers_UpdatedById",
                table: "ElPersonGroupItems");

            // With Cascade, deleting a group removes every item row that points at it. For
            // example, a group holding five people loses all five items in the same delete.
            migrationBuilder.AddForeignKey(
                name: "FK_ElPersonGroupItems_ElPersonGroups_GroupId",
                table: "ElPersonGroupItems",
                column: "GroupId",
                principalTable: "ElPersonGroups",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_ElPersonGroupItems_FloatPersons_PersonId",
                table: "ElPersonGroupItems",
                column: "PersonId",
                principalTable: "FloatPersons",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // NoAction lets the database refuse to delete a user row while items still reference
            // it. No item is removed or changed.
            migrationBuilder.AddForeignKey(
                name: "FK_ElPersonGroupItems_MainUsers_UpdatedById",
                table: "ElPersonGroupItems",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverting mirrors Up: the cascading keys are dropped first because the Restrict
            // versions reuse their names.
            migrationBuilder.DropForeignKey(
                name: "FK_ElPersonGroupItems_ElPersonGroups_GroupId",
                table: "ElPersonGroupItems");

            migrationBuilder.DropForeignKey(
                name: "FK_ElPersonGroupItems_FloatPersons_PersonId",
                table: "ElPersonGroupItems");

            migrationBuilder.DropForeignKey(
                name: "FK_ElPersonGroupItems_MainUsers_UpdatedById",
                table: "ElPersonGroupItems");

            // Under Restrict, deleting a group or person that still has items fails, so those
            // items must be removed first.
            migrationBuilder.AddForeignKey(
                name: "FK_ElPersonGroupItems_ElPersonGroups_GroupId",
                table: "ElPersonGroupItems",
                column: "GroupId",
                principalTable: "ElPersonGroups",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ElPersonGroupItems_FloatPersons_PersonId",
                table: "ElPersonGroupItems",
                column: "PersonId",
                principalTable: "FloatPersons",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ElPersonGroupItems_MainUsers_UpdatedById",
                table: "ElPersonGroupItems",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
