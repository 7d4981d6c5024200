/*
 * Rolls the salary schema back through EF Core's MigrationBuilder. Foreign keys come off first,
 * then three tables, then indexes and the columns they cover, and last one column is renamed and
 * another added. The order matters: a table or column that a foreign key or index still refers to
 * cannot be dropped.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class salary_entities : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Foreign keys go first. While SalPaySlips and SalPersonels still point at the tax
            // rule, workshop and float tables, neither those tables nor the referencing columns
            // can be removed.
            migrationBuilder.DropForeignKey(
                name: "FK_SalPaySlips_SalTaxRules_TaxRuleId",
                table: "SalPaySlips");

            migrationBuilder.DropForeignKey(
                name: "FK_SalPersonels_FloatGroups_CostCenterGroupId",
                table: "SalPersonels");

            migrationBuilder.DropForeignKey(
                name: "FK_SalPersonels_FloatItems_CostCenterId",
                table: "SalPersonels");

            migrationBuilder.DropForeignKey(
                name: "FK_SalPersonels_SalWorkshops_WorkshopId",
                table: "SalPersonels");

            // These tables can be dropped only now that the foreign keys above are gone.
            migrationBuilder.DropTable(
                name: "SalPersonelTeraffics");

            migrationBuilder.DropTable(
                name: "SalTaxRules");

            migrationBuilder.DropTable(
                name: "SalWorkshops");

            // Each index is dropped before the column it covers, which is removed further down.
            migrationBuilder.DropIndex(
                name: "IX_SalPersonels_CostCenterGroupId",
                table: "SalPersonels");

            migrationBuilder.DropIndex(
                name: "IX_SalPersonels_CostCenterId",
                table: "SalPersonels");

            migrationBuilder.DropIndex(
                name: "IX_SalPersonels_WorkshopId",
                table: "SalPersonels");

            migrationBuilder.DropIndex(
                name: "IX_SalPaySlips_TaxRuleId",
                table: "SalPaySlips");

            migrationBuilder.DropColumn(
                name: "IsNightWork",
                table: "SalShifts");

            migrationBuilder.DropColumn(
                name: "PartFromTime",
                table: "SalShifts");

            migrationBuilder.DropColumn(
                name: "PartTimeDays",
                table: "SalShifts");

            migrationBuilder.DropColumn(
                name: "PartUntilTime",
                table: "SalShifts");

            migrationBuilder.DropColumn(
                name: "Code",
                table: "SalRoles");

            // Values stored in these columns are lost on rollback.
            migrationBuilder.DropColumn(
                name: "CostCenterGroupId",
                table: "SalPersonels");

            migrationBuilder.DropColumn(
                name: "WorkshopId",
                table: "SalPersonels");

            migrationBuilder.DropColumn(
                name: "TaxRuleId",
                table: "SalPaySlips");

            migrationBuilder.DropColumn(
                name: "PaySlipType",
                table: "SalDefs");

            // The column is renamed rather than dropped, so its existing values stay in place
            // under the name RoleRaste.
            migrationBuilder.RenameColumn(
                name: "CostCenterId",
                table: "SalPersonels",
                newName: "RoleRaste");

            // The column is nullable, so rows already in SalShifts get null here and need no
            // default value.
            migrationBuilder.AddColumn<int>(
                name: "MandatoryMonthlyHours",
                table: "SalShifts",
                type: "int",
                nullable: true);
        }
    }
}
