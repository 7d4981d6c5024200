/*
 * An Entity Framework Core migration that adds per-role access to float groups and links
 * CaldalinCharges to AccDocs. Up adds a default flag to FloatGroups, creates a FloatGroupRoles
 * table tying float groups to MainRoles with an Allowed flag, and then indexes and constrains
 * CaldalinCharges.DocId. Down undoes these steps in roughly reverse order.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230729163407_group_roles")]
    /// <inheritdoc />
    public partial class group_roles : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the false default is what existing FloatGroups rows
            // receive when the column is added.
            migrationBuilder.AddColumn<bool>(
                name: "AvailableForAllRoles",
                table: "FloatGroups",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Each row pairs one float group with one role and an Allowed flag. The only key is
            // Id, so the same group and role pair can appear in more than one row.
            migrationBuilder.CreateTable(
                name: "FloatGroupRoles",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    FloatGroupId = table.Column<int>(type: "int", nullable: false),
                    RoleId = table.Column<int>(type: "int", nullable: false),
                    Allowed = table.Column<bool>(type: "bit", nullable: false),
                    UCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    UModified = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // The identity annotation "1, 1" numbers Id from 1 upward in steps of 1, so
                    // the first rows get 1, 2, 3 and so on.
                    table.PrimaryKey("PK_FloatGroupRoles", x => x.Id);
                    // With cascade, deleting a FloatGroups row also deletes every FloatGroupRoles
                    // row that points at it.
                    table.ForeignKey(
                        name: "FK_FloatGroupRoles_FloatGroups_FloatGroupId",
                        column: x => x.FloatGroupId,
                        principalTable: "FloatGroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a MainRoles row likewise removes its FloatGroupRoles rows.
                    table.ForeignKey(
                        name: "FK_FloatGroupRoles_MainRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "MainRoles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This index on DocId backs the foreign key added at the end of Up.
            migrationBuilder.CreateIndex(
                name: "IX_CaldalinCharges_DocId",
                table: "CaldalinCharges",
                column: "DocId");

            // Indexing each foreign key column lets the cascades find child rows without scanning
            // the table.
            migrationBuilder.CreateIndex(
                name: "IX_FloatGroupRoles_FloatGroupId",
                table: "FloatGroupRoles",
                column: "FloatGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_FloatGroupRoles_RoleId",
                table: "FloatGroupRoles",
                column: "RoleId");

            // Restrict blocks deleting an AccDocs row while any CaldalinCharges row points at it.
            // Rows already holding a DocId with no matching AccDocs row make this step fail.
            migrationBuilder.AddForeignKey(
                name: "FK_CaldalinCharges_AccDocs_DocId",
                table: "CaldalinCharges",
                column: "DocId",
                principalTable: "AccDocs",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key must be dropped before IX_CaldalinCharges_DocId, because SQL Server keeps an
            // index that a foreign key relies on.
            migrationBuilder.DropForeignKey(
                name: "FK_CaldalinCharges_AccDocs_DocId",
                table: "CaldalinCharges");

            // Dropping the table also drops its two foreign keys and two indexes, so none of them
            // needs a separate drop.
            migrationBuilder.DropTable(
                name: "FloatGroupRoles");

            migrationBuilder.DropIndex(
                name: "IX_CaldalinCharges_DocId",
                table: "CaldalinCharges");

            // Dropping the column discards every stored flag, and rerunning Up resets all of them
            // to false.
            migrationBuilder.DropColumn(
                name: "AvailableForAllRoles",
                table: "FloatGroups");
        }
    }
}
