/*
 * Applies an EF Core schema change that gives each AkSurgery row a checklist-complete flag and
 * adds an AkSurgeryCheckList table holding at most one checklist per surgery. Up adds the column,
 * then creates the table with its key, foreign key and unique index. Down undoes both steps in
 * reverse order.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;
#nullable disable

namespace Velviria.Libs.Data.Migrations {
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230812135255_ak_surgery_checklist")]
    /// <inheritdoc />
    public partial class ak_surgery_checklist : Migration {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder) {
            // The column is non-nullable, so defaultValue false fills it for rows already in
            // AkSurgery; without a default, adding it to a table that holds rows would fail.
            migrationBuilder.AddColumn<bool>(
                name: "IsCompleteCheckList",
                table: "AkSurgery",
                type: "bit",
                nullable: false,
                defaultValue: false);
            // Only the text fields may be null; the acknowledgment flag and both dates are
            // non-nullable, so every insert must supply them.
            migrationBuilder.CreateTable(
                name: "AkSurgeryCheckList",
                columns: table => new {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SurgeryId = table.Column<int>(type: "int", nullable: false),
                    PreOpSbar = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PostOpSbar = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ExtremitiesPosition = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AnticipatedRisk = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SponsorsPlacement = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SpecificRisksPlan = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RecommendMusicPlay = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EquipmentConcerns = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsAcknowledgmentOfChanges = table.Column<bool>(type: "bit", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    UpdateDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table => {
                    table.PrimaryKey("PK_AkSurgeryCheckList", x => x.Id);
                    // Restrict makes deleting an AkSurgery row fail while a checklist still
                    // references it, so the checklist must be deleted first.
                    table.ForeignKey(
                        name: "FK_AkSurgeryCheckList_AkSurgery_SurgeryId",
                        column: x => x.SurgeryId,
                        principalTable: "AkSurgery",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });
            // Being unique, this index rejects a second checklist with the same SurgeryId, which
            // makes the link one-to-one.
            migrationBuilder.CreateIndex(
                name: "IX_AkSurgeryCheckList_SurgeryId",
                table: "AkSurgeryCheckList",
                column: "SurgeryId",
                unique: true);
        }
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder) {
            migrationBuilder.DropTable(
                name: "AkSurgeryCheckList");
            // Rolling back discards every stored flag value, just as dropping the table above
            // discards all checklist rows.
            migrationBuilder.DropColumn(
                name: "IsCompleteCheckList",
                table: "AkSurgery");
        }
    }
}
