/*
 * Reshapes the schema by moving per-surgery task bookkeeping out of AkSurgery: Up drops nine of
 * its columns, renames its two AkPersonels link columns and their indexes, and creates a separate
 * AkPreSurgeryTasks table tied to AkSurgery and MainUsers. The two AkSurgery foreign keys are
 * dropped before the renames and re-added after them, so each constraint is never left pointing at
 * a column name that no longer exists. Down runs the same steps in reverse order and restores the
 * old column and constraint names. Down recreates the dropped columns but not the values they
 * held.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230820141813_ak_preSurgeryTasks")]
    public partial class ak_preSurgeryTasks : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both constraint names embed the old column names, so they are dropped here and
            // re-created at the end of Up under names that match the renamed columns.
            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgery_AkPersonels_AzmayeshCounterId",
                table: "AkSurgery");

            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgery_AkPersonels_PhotographyCounterId",
                table: "AkSurgery");

            // No step copies these values into AkPreSurgeryTasks, so whatever the dropped columns
            // held is gone once Up has run.
            migrationBuilder.DropColumn(
                name: "AzmayeshDate",
                table: "AkSurgery");

            migrationBuilder.DropColumn(
                name: "AzmayeshPrice",
                table: "AkSurgery");

            migrationBuilder.DropColumn(
                name: "DidAzmayesh",
                table: "AkSurgery");

            migrationBuilder.DropColumn(
                name: "DidPhotography",
                table: "AkSurgery");

            migrationBuilder.DropColumn(
                name: "HasAzmayesh",
                table: "AkSurgery");

            migrationBuilder.DropColumn(
                name: "PaidAzmayesh",
                table: "AkSurgery");

            migrationBuilder.DropColumn(
                name: "PaidPhotography",
                table: "AkSurgery");

            migrationBuilder.DropColumn(
                name: "PhotographyDate",
                table: "AkSurgery");

            migrationBuilder.DropColumn(
                name: "PhotographyPrice",
                table: "AkSurgery");

            // A rename keeps each row's stored id, so existing links from surgeries to AkPersonels
            // survive; only the names change, PhotographyCounterId to AkPersonelsId1 and
            // AzmayeshCounterId to AkPersonelsId.
            migrationBuilder.RenameColumn(
                name: "PhotographyCounterId",
                table: "AkSurgery",
                newName: "AkPersonelsId1");

            migrationBuilder.RenameColumn(
                name: "AzmayeshCounterId",
                table: "AkSurgery",
                newName: "AkPersonelsId");

            // Renaming keeps the existing index definitions in place, so the indexes now carry
            // names that match their renamed columns without being rebuilt.
            migrationBuilder.RenameIndex(
                name: "IX_AkSurgery_PhotographyCounterId",
                table: "AkSurgery",
                newName: "IX_AkSurgery_AkPersonelsId1");

            migrationBuilder.RenameIndex(
                name: "IX_AkSurgery_AzmayeshCounterId",
                table: "AkSurgery",
                newName: "IX_AkSurgery_AkPersonelsId");

            // Id is an identity column that starts at 1 and rises by 1. Price as DECIMAL(18,2)
            // holds up to 16 digits before the point and exactly 2 after, so 1500.5 is stored as
            // 1500.50. Date is the only nullable column, so every other field must be supplied on
            // insert.
            migrationBuilder.CreateTable(
                name: "AkPreSurgeryTasks",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SurgeryId = table.Column<int>(type: "int", nullable: false),
                    PaymentType = table.Column<int>(type: "int", nullable: false),
                    Date = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Quantity = table.Column<int>(type: "int", nullable: false),
                    Price = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    CounterId = table.Column<int>(type: "int", nullable: false),
                    TaskType = table.Column<int>(type: "int", nullable: false),
                    PaymentStatus = table.Column<bool>(type: "bit", nullable: false),
                    PersianCreatedAt = table.Column<DateTime>(type: "datetime2", nullable: false),
                    SystemCreatedAt = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // Each task row hangs off exactly one surgery through the non-nullable
                    // SurgeryId.
                    table.PrimaryKey("PK_AkPreSurgeryTasks", x => x.Id);
                    // Restrict makes a delete of an AkSurgery row fail while any task still
                    // references it, so its tasks must be removed first.
                    table.ForeignKey(
                        name: "FK_AkPreSurgeryTasks_AkSurgery_SurgeryId",
                        column: x => x.SurgeryId,
                        principalTable: "AkSurgery",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Unlike the AkSurgery counter columns, which point at AkPersonels, this
                    // counter points at MainUsers; Restrict again blocks deleting a user still
                    // referenced by a task.
                    table.ForeignKey(
                        name: "FK_AkPreSurgeryTasks_MainUsers_CounterId",
                        column: x => x.CounterId,
                        principalTable: "MainUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Each foreign key column gets its own index, so tasks can be found by counter or by
            // surgery, and the Restrict checks on delete can use them.
            migrationBuilder.CreateIndex(
                name: "IX_AkPreSurgeryTasks_CounterId",
                table: "AkPreSurgeryTasks",
                column: "CounterId");

            migrationBuilder.CreateIndex(
                name: "IX_AkPreSurgeryTasks_SurgeryId",
                table: "AkPreSurgeryTasks",
                column: "SurgeryId");

            // No onDelete is given for either constraint, so the default referential action
            // applies rather than Restrict.
            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgery_AkPersonels_AkPersonelsId",
                table: "AkSurgery",
                column: "AkPersonelsId",
                principalTable: "AkPersonels",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgery_AkPersonels_AkPersonelsId1",
                table: "AkSurgery",
                column: "AkPersonelsId1",
                principalTable: "AkPersonels",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The renamed link columns still carry these constraints, so the constraints are
            // dropped before the columns get their old names back.
            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgery_AkPersonels_AkPersonelsId",
                table: "AkSurgery");

            migrationBuilder.DropForeignKey(
                name: "FK_AkSurgery_AkPersonels_AkPersonelsId1",
                table: "AkSurgery");

            // Dropping the table deletes every task row along with its two foreign keys; none of
            // that data is written back into AkSurgery.
            migrationBuilder.DropTable(
                name: "AkPreSurgeryTasks");

            migrationBuilder.RenameColumn(
                name: "AkPersonelsId1",
                table: "AkSurgery",
                newName: "PhotographyCounterId");

            migrationBuilder.RenameColumn(
                name: "AkPersonelsId",
                table: "AkSurgery",
                newName: "AzmayeshCounterId");

            migrationBuilder.RenameIndex(
                name: "IX_AkSurgery_AkPersonelsId1",
                table: "AkSurgery",
                newName: "IX_AkSurgery_PhotographyCounterId");

            migrationBuilder.RenameIndex(
                name: "IX_AkSurgery_AkPersonelsId",
                table: "AkSurgery",
                newName: "IX_AkSurgery_AzmayeshCounterId");

            // Nullable columns come back with NULL in every existing row.
            migrationBuilder.AddColumn<DateTime>(
                name: "AzmayeshDate",
                table: "AkSurgery",
                type: "datetime2",
                nullable: true);

            migrationBuilder.AddColumn<decimal>(
                name: "AzmayeshPrice",
                table: "AkSurgery",
                type: "DECIMAL(18,2)",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "DidAzmayesh",
                table: "AkSurgery",
                type: "bit",
                nullable: true);

            // A NOT NULL column added to a table that already has rows needs a value for those
            // rows, so false is written into each one; HasAzmayesh and PaidPhotography follow the
            // same rule.
            migrationBuilder.AddColumn<bool>(
                name: "DidPhotography",
                table: "AkSurgery",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "HasAzmayesh",
                table: "AkSurgery",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "PaidAzmayesh",
                table: "AkSurgery",
                type: "bit",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "PaidPhotography",
                table: "AkSurgery",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<DateTime>(
                name: "PhotographyDate",
                table: "AkSurgery",
                type: "datetime2",
                nullable: true);

            // Non-nullable like the flags above, so every existing surgery gets a price of 0.
            migrationBuilder.AddColumn<decimal>(
                name: "PhotographyPrice",
                table: "AkSurgery",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);

            // Added last, after the columns have their old names again, so the restored constraint
            // names match the columns they cover.
            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgery_AkPersonels_AzmayeshCounterId",
                table: "AkSurgery",
                column: "AzmayeshCounterId",
                principalTable: "AkPersonels",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgery_AkPersonels_PhotographyCounterId",
                table: "AkSurgery",
                column: "PhotographyCounterId",
                principalTable: "AkPersonels",
                principalColumn: "Id");
        }
    }
}
