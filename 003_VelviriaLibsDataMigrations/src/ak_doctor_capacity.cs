/*
 * An Entity Framework Core migration that adds a doctor-capacity table linking each doctor to a
 * service with age, gender and active settings. It also changes several existing tables: it adds
 * new columns, renames a user flag, rebuilds an index as unique and re-creates three
 * production-cost foreign keys with new delete rules. Down undoes these steps in reverse, bringing
 * back the Restrict delete rules and the plain non-unique index. Each constraint or index that
 * gets rebuilt is dropped first and then re-created under the same name.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20241102084144_ak_doctor_capacity")]
    public partial class ak_doctor_capacity : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The three PrProductionCosts foreign keys are dropped here and re-added at the end of
            // Up with new delete rules, because a constraint name can't be reused while the old
            // constraint still exists.
            migrationBuilder.DropForeignKey(
                name: "FK_PrProductionCosts_AccAccounts_AccountId",
                table: "PrProductionCosts");

            migrationBuilder.DropForeignKey(
                name: "FK_PrProductionCosts_MainUsers_UpdatedById",
                table: "PrProductionCosts");

            migrationBuilder.DropForeignKey(
                name: "FK_PrProductionCosts_PrProductions_ProductionId",
                table: "PrProductionCosts");

            // The index is dropped so that an index with the same name can be created further down
            // with a uniqueness rule.
            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_ProductionId",
                table: "AccDocReferences");

            // Only the column name changes. No stored value is transformed, so a row that held
            // true under the old name still holds true under the new one.
            migrationBuilder.RenameColumn(
                name: "IsActive",
                table: "MainUsers",
                newName: "IsDisabled");

            // Because the column is nullable, existing personnel rows get NULL and no default
            // value is needed.
            migrationBuilder.AddColumn<DateTime>(
                name: "BirthDate",
                table: "AkPersonels",
                type: "datetime2",
                nullable: true);

            // Every existing doctor row gets false when this column is added.
            migrationBuilder.AddColumn<bool>(
                name: "IsActive",
                table: "AkDoctors",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // The Id identity starts at 1 and goes up by 1. Each other column is required except
            // the two update-tracking columns.
            migrationBuilder.CreateTable(
                name: "AkDoctorCapacities",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ServiceId = table.Column<int>(type: "int", nullable: false),
                    DoctorId = table.Column<int>(type: "int", nullable: false),
                    LowerAge = table.Column<int>(type: "int", nullable: false),
                    Gender = table.Column<byte>(type: "tinyint", nullable: false),
                    IsActive = table.Column<bool>(type: "bit", nullable: false),
                    CreateTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    UpdateTime = table.Column<DateTime>(type: "datetime2", nullable: true),
                    UpdatedById = table.Column<int>(type: "int", nullable: true),
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AkDoctorCapacities", x => x.Id);
                    // With cascade, deleting a doctor also deletes that doctor's capacity rows.
                    // The service key below works the same way.
                    table.ForeignKey(
                        name: "FK_AkDoctorCapacities_AkDoctors_DoctorId",
                        column: x => x.DoctorId,
                        principalTable: "AkDoctors",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_AkDoctorCapacities_AkServices_ServiceId",
                        column: x => x.ServiceId,
                        principalTable: "AkServices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // No delete rule is given, so the default NoAction applies. A user who is
                    // still referenced as UpdatedById can't be deleted.
                    table.ForeignKey(
                        name: "FK_AkDoctorCapacities_MainUsers_UpdatedById",
                        column: x => x.UpdatedById,
                        principalTable: "MainUsers",
                        principalColumn: "Id");
                });

            // The filter makes uniqueness apply only to non-null ProductionId values, so many rows
            // may have NULL. Creating the index fails if two existing rows share the same non-null
            // value.
            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_ProductionId",
                table: "AccDocReferences",
                column: "ProductionId",
                unique: true,
                filter: "[ProductionId] IS NOT NULL");

            // These three indexes cover the new table's foreign-key columns, which are the columns
            // that joins and cascade deletes look up.
            migrationBuilder.CreateIndex(
                name: "IX_AkDoctorCapacities_DoctorId",
                table: "AkDoctorCapacities",
                column: "DoctorId");

            migrationBuilder.CreateIndex(
                name: "IX_AkDoctorCapacities_ServiceId",
                table: "AkDoctorCapacities",
                column: "ServiceId");

            migrationBuilder.CreateIndex(
                name: "IX_AkDoctorCapacities_UpdatedById",
                table: "AkDoctorCapacities",
                column: "UpdatedById");

            // Deleting an account now cascades to its cost rows. The ProductionId key below does
            // the same, while UpdatedById uses NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_PrProductionCosts_AccAccounts_AccountId",
                table: "PrProductionCosts",
                column: "AccountId",
                principalTable: "AccAccounts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_PrProductionCosts_MainUsers_UpdatedById",
                table: "PrProductionCosts",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);

            migrationBuilder.AddForeignKey(
                name: "FK_PrProductionCosts_PrProductions_ProductionId",
                table: "PrProductionCosts",
                column: "ProductionId",
                principalTable: "PrProductions",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign keys are dropped first so that they can be re-created at the end of Down
            // with the Restrict rule.
            migrationBuilder.DropForeignKey(
                name: "FK_PrProductionCosts_AccAccounts_AccountId",
                table: "PrProductionCosts");

            migrationBuilder.DropForeignKey(
                name: "FK_PrProductionCosts_MainUsers_UpdatedById",
                table: "PrProductionCosts");

            migrationBuilder.DropForeignKey(
                name: "FK_PrProductionCosts_PrProductions_ProductionId",
                table: "PrProductionCosts");

            // Dropping the table also removes its indexes and foreign keys, so they need no
            // separate drop.
            migrationBuilder.DropTable(
                name: "AkDoctorCapacities");

            // The unique filtered index is dropped here so that a plain index with the same name
            // can be created below.
            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_ProductionId",
                table: "AccDocReferences");

            migrationBuilder.DropColumn(
                name: "BirthDate",
                table: "AkPersonels");

            migrationBuilder.DropColumn(
                name: "IsActive",
                table: "AkDoctors");

            // The column name goes back to IsActive, and the stored values are left as they are.
            migrationBuilder.RenameColumn(
                name: "IsDisabled",
                table: "MainUsers",
                newName: "IsActive");

            // Unlike the index in Up, this one has no uniqueness rule and no filter.
            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_ProductionId",
                table: "AccDocReferences",
                column: "ProductionId");

            // Restrict blocks deleting an account that still has cost rows. The two keys below use
            // the same rule.
            migrationBuilder.AddForeignKey(
                name: "FK_PrProductionCosts_AccAccounts_AccountId",
                table: "PrProductionCosts",
                column: "AccountId",
                principalTable: "AccAccounts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_PrProductionCosts_MainUsers_UpdatedById",
                table: "PrProductionCosts",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_PrProductionCosts_PrProductions_ProductionId",
                table: "PrProductionCosts",
                column: "ProductionId",
                principalTable: "PrProductions",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
