/*
 * Reshapes the salary schema by moving per-person contract details off SalPersonels into a new
 * SalContracts table, and adds a monthly hours figure to SalShifts. Each SalContracts row ties one
 * personnel record to a ruling, a shift and a SalDefs entry, and carries its own start and end
 * dates. The order of steps matters: the shift foreign key and index on SalPersonels.ShiftId are
 * dropped first, because that column is then renamed and no longer refers to shifts.
 */
#nullable disable
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations;

/// <inheritdoc />
[DbContext(typeof(DatabaseContext))]
[Migration("20240423143408_sal_changes")]
public partial class sal_changes : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The constraint has to go before the rename below, or the renamed column would still be
        // checked against SalShifts ids.
        migrationBuilder.DropForeignKey(
            name: "FK_SalPersonels_SalShifts_ShiftId",
            table: "SalPersonels");

        migrationBuilder.DropTable(
            name: "SalPersonelContracts");

        // The index served only the shift lookup, so it is dropped together with the key.
        migrationBuilder.DropIndex(
            name: "IX_SalPersonels_ShiftId",
            table: "SalPersonels");

        // Dropping these three columns discards their stored values, and nothing in this method
        // copies them into SalContracts.
        migrationBuilder.DropColumn(
            name: "EndDate",
            table: "SalPersonels");

        migrationBuilder.DropColumn(
            name: "InsuranceMonths",
            table: "SalPersonels");

        migrationBuilder.DropColumn(
            name: "StartDate",
            table: "SalPersonels");

        // A rename keeps the int type and every stored value, so each row's former shift id
        // becomes its InitialInsuranceMonths value unless other data changes it.
        migrationBuilder.RenameColumn(
            name: "ShiftId",
            table: "SalPersonels",
            newName: "InitialInsuranceMonths");

        // Nullable, so existing shift rows can take the column without a default value and simply
        // hold null.
        migrationBuilder.AddColumn<int>(
            name: "MandatoryMonthlyHours",
            table: "SalShifts",
            type: "int",
            nullable: true);

        // The Identity annotation "1, 1" starts Id at 1 and adds 1 per insert. Both dates are
        // required, while UpdateDate and UpdatedById stay null until a row is edited.
        migrationBuilder.CreateTable(
            name: "SalContracts",
            columns: table => new
            {
                Id = table.Column<int>(type: "int", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                StartDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                EndDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                DescriptionEng = table.Column<string>(type: "nvarchar(max)", nullable: true),
                PersonelId = table.Column<int>(type: "int", nullable: false),
                RulingId = table.Column<int>(type: "int", nullable: false),
                ShiftId = table.Column<int>(type: "int", nullable: false),
                SalDefId = table.Column<int>(type: "int", nullable: false),
                MinimumHourlyWage = table.Column<bool>(type: "bit", nullable: false),
                WorkingMethod = table.Column<bool>(type: "bit", nullable: false),
                CreationDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                UpdateDate = table.Column<DateTime>(type: "datetime2", nullable: true),
                UpdatedById = table.Column<int>(type: "int", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_SalContracts", x => x.Id);
                // Every key here uses Restrict, so deleting a user, SalDefs row, personnel record,
                // ruling or shift fails while any contract still points to it.
                table.ForeignKey(
                    name: "FK_SalContracts_MainUsers_UpdatedById",
                    column: x => x.UpdatedById,
                    principalTable: "MainUsers",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
                table.ForeignKey(
                    name: "FK_SalContracts_SalDefs_SalDefId",
                    column: x => x.SalDefId,
                    principalTable: "SalDefs",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
                table.ForeignKey(
                    name: "FK_SalContracts_SalPersonels_PersonelId",
                    column: x => x.PersonelId,
                    principalTable: "SalPersonels",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
                table.ForeignKey(
                    name: "FK_SalContracts_SalRulings_RulingId",
                    column: x => x.RulingId,
                    principalTable: "SalRulings",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
                table.ForeignKey(
                    name: "FK_SalContracts_SalShifts_ShiftId",
                    column: x => x.ShiftId,
                    principalTable: "SalShifts",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
            });

        // These indexes are not unique, so one person, ruling, shift or definition can appear in
        // many contracts.
        migrationBuilder.CreateIndex(
            name: "IX_SalContracts_PersonelId",
            table: "SalContracts",
            column: "PersonelId");

        migrationBuilder.CreateIndex(
            name: "IX_SalContracts_RulingId",
            table: "SalContracts",
            column: "RulingId");

        migrationBuilder.CreateIndex(
            name: "IX_SalContracts_SalDefId",
            table: "SalContracts",
            column: "SalDefId");

        migrationBuilder.CreateIndex(
            name: "IX_SalContracts_ShiftId",
            table: "SalContracts",
            column: "ShiftId");

        // UpdatedById is nullable, so this index also covers contracts that have never been
        // updated.
        migrationBuilder.CreateIndex(
            name: "IX_SalContracts_UpdatedById",
            table: "SalContracts",
            column: "UpdatedById");
    }
}
