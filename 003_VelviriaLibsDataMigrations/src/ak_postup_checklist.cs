/*
 * Creates two SQL Server tables, a checklist table and a surgery-report table, then indexes their
 * foreign-key columns. Each table is built by one CreateTable call, with its primary key and
 * foreign keys declared inside it, and the indexes are added only after both tables exist. The
 * referenced tables AkTurns, AkSurgery and MainUsers must already exist when this runs, or the
 * foreign keys cannot be created.
 */
using System;
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20231202071336_ak_postup_checklist")]
    public partial class ak_postup_checklist : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is an identity column seeded at 1 and stepping by 1, so the database assigns
            // keys. Of the other non-nullable columns, StatusId has no database default, while
            // Allergy, Smoke, Diabet and Height must be supplied on insert.
            migrationBuilder.CreateTable(
                name: "AkPostupCheckLists",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    StatusId = table.Column<int>(type: "int", nullable: false),
                    TurnId = table.Column<int>(type: "int", nullable: true),
                    UpdatedById = table.Column<int>(type: "int", nullable: true),
                    LastName = table.Column<int>(type: "int", nullable: true),
                    FirstName = table.Column<int>(type: "int", nullable: true),
                    MiddleName = table.Column<int>(type: "int", nullable: true),
                    Sensory = table.Column<int>(type: "int", nullable: true),
                    Diastasis = table.Column<int>(type: "int", nullable: true),
                    Allergy = table.Column<bool>(type: "bit", nullable: false),
                    Smoke = table.Column<bool>(type: "bit", nullable: false),
                    Diabet = table.Column<bool>(type: "bit", nullable: false),
                    Height = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Weight = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Rash = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    // The constraint names follow the PK_/FK_ table-and-column pattern, which any
                    // later migration must use to drop or alter them.
                    table.PrimaryKey("PK_AkPostupCheckLists", x => x.Id);
                    // TurnId is nullable, so a checklist may exist without a turn. Restrict blocks
                    // deleting an AkTurns row while any checklist still points at it.
                    table.ForeignKey(
                        name: "FK_AkPostupCheckLists_AkTurns_TurnId",
                        column: x => x.TurnId,
                        principalTable: "AkTurns",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // With Restrict, a MainUsers row cannot be deleted while it is recorded as the
                    // last updater of a checklist.
                    table.ForeignKey(
                        name: "FK_AkPostupCheckLists_MainUsers_UpdatedById",
                        column: x => x.UpdatedById,
                        principalTable: "MainUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Unlike the checklist, a report must have both SurgeryId and UpdatedById, while
            // ManagerId is optional.
            migrationBuilder.CreateTable(
                name: "AkSurgeryReports",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SurgeryId = table.Column<int>(type: "int", nullable: false),
                    UpdatedById = table.Column<int>(type: "int", nullable: false),
                    Allergy = table.Column<bool>(type: "bit", nullable: false),
                    Height = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Weight = table.Column<DateTime>(type: "datetime2", nullable: true),
                    ManagerId = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AkSurgeryReports", x => x.Id);
                    // Restrict here means a surgery row cannot be deleted while a report for it
                    // exists.
                    table.ForeignKey(
                        name: "FK_AkSurgeryReports_AkSurgery_SurgeryId",
                        column: x => x.SurgeryId,
                        principalTable: "AkSurgery",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // ManagerId and UpdatedById both point at MainUsers, so the two foreign keys
                    // need separate names. Deleting a user referenced by either column is blocked.
                    table.ForeignKey(
                        name: "FK_AkSurgeryReports_MainUsers_ManagerId",
                        column: x => x.ManagerId,
                        principalTable: "MainUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_AkSurgeryReports_MainUsers_UpdatedById",
                        column: x => x.UpdatedById,
                        principalTable: "MainUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Being unique, this index lets each turn have at most one checklist, which makes the
            // turn-to-checklist link one-to-one.
            migrationBuilder.CreateIndex(
                name: "IX_AkPostupCheckLists_TurnId",
                table: "AkPostupCheckLists",
                column: "TurnId",
                unique: true);

            // This index is not unique, so one user may have updated many checklists. It speeds
            // lookups and joins on this foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_AkPostupCheckLists_UpdatedById",
                table: "AkPostupCheckLists",
                column: "UpdatedById");

            migrationBuilder.CreateIndex(
                name: "IX_AkSurgeryReports_ManagerId",
                table: "AkSurgeryReports",
                column: "ManagerId");

            // The unique index on SurgeryId allows one report per surgery. Because SurgeryId is
            // required, every report belongs to exactly one surgery.
            migrationBuilder.CreateIndex(
                name: "IX_AkSurgeryReports_SurgeryId",
                table: "AkSurgeryReports",
                column: "SurgeryId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AkSurgeryReports_UpdatedById",
                table: "AkSurgeryReports",
                column: "UpdatedById");
        }
    }
}
