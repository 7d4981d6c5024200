/*
 * Rolls back a salary schema migration through Entity Framework Core, as the Down half of this
 * partial migration class. It drops the SalPersonelContracts table, removes three SalDefs columns,
 * renames four SalDefs columns to other names, and adds three non-nullable integer columns.
 */
#pragma warning disable 1591

namespace Velviria.Libs.Data.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    public partial class change_personel_salary_schema : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table deletes all of its rows, and nothing here copies them elsewhere
            // first.
            migrationBuilder.DropTable(
                name: "SalPersonelContracts");

            // Values stored in each dropped column are discarded.
            migrationBuilder.DropColumn(
                name: "BaseMonthlySalary",
                table: "SalDefs");

            migrationBuilder.DropColumn(
                name: "ConstDailySalary",
                table: "SalDefs");

            migrationBuilder.DropColumn(
                name: "HasInsurance",
                table: "SalDefs");

            // A rename changes only the column name, so each row keeps its stored value under the
            // new name.
            migrationBuilder.RenameColumn(
                name: "TakmiliInsurance",
                table: "SalDefs",
                newName: "SpecMissionPercent");

            migrationBuilder.RenameColumn(
                name: "SarparastiRight",
                table: "SalDefs",
                newName: "SepcMissionAmount");

            migrationBuilder.RenameColumn(
                name: "OtherAdvantages",
                table: "SalDefs",
                newName: "OvertimeCoefficient");

            migrationBuilder.RenameColumn(
                name: "ConstHourlySalary",
                table: "SalDefs",
                newName: "MinSalary");

            // The column is non-nullable, so existing rows need a default: every SalDefs row gets
            // MonthlyHours = 0.
            migrationBuilder.AddColumn<int>(
                name: "MonthlyHours",
                table: "SalDefs",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Like MonthlyHours, existing rows get 0 here.
            migrationBuilder.AddColumn<int>(
                name: "MonthlyVacationDays",
                table: "SalDefs",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Existing rows get 0 here as well.
            migrationBuilder.AddColumn<int>(
                name: "MonthlyVacationHours",
                table: "SalDefs",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }
    }
}
