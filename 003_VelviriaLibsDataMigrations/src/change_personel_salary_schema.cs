/*
 * Reshapes the salary definition table SalDefs and adds a per-person contract table, as one EF
 * Core migration whose steps run in the order written. Three SalDefs columns are removed along
 * with their data. Four are renamed so their stored values carry over under new names, and three
 * required columns are added with defaults. The new SalPersonelContracts table repeats much of the
 * SalDefs salary layout, including the three dropped columns, and ties each row to one
 * SalPersonels row.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230215143129_change_personel_salary_schema")]
    public partial class change_personel_salary_schema : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping a column discards its stored value in every existing SalDefs row; the same
            // holds for the next two drops.
            migrationBuilder.DropColumn(
                name: "MonthlyHours",
                table: "SalDefs");

            migrationBuilder.DropColumn(
                name: "MonthlyVacationDays",
                table: "SalDefs");

            migrationBuilder.DropColumn(
                name: "MonthlyVacationHours",
                table: "SalDefs");

            // RenameColumn keeps the column's type and data, so a row's former SpecMissionPercent
            // value is read afterwards as TakmiliInsurance; the next three renames carry values
            // over the same way, for example MinSalary becomes ConstHourlySalary.
            migrationBuilder.RenameColumn(
                name: "SpecMissionPercent",
                table: "SalDefs",
                newName: "TakmiliInsurance");

            migrationBuilder.RenameColumn(
                name: "SepcMissionAmount",
                table: "SalDefs",
                newName: "SarparastiRight");

            migrationBuilder.RenameColumn(
                name: "OvertimeCoefficient",
                table: "SalDefs",
                newName: "OtherAdvantages");

            migrationBuilder.RenameColumn(
                name: "MinSalary",
                table: "SalDefs",
                newName: "ConstHourlySalary");

            // A non-nullable column added to a table that may already hold rows needs a default,
            // so every existing SalDefs row gets BaseMonthlySalary 0, and ConstDailySalary 0 in
            // the next step, until it is updated.
            migrationBuilder.AddColumn<decimal>(
                name: "BaseMonthlySalary",
                table: "SalDefs",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                name: "ConstDailySalary",
                table: "SalDefs",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);

            // Existing SalDefs rows start with HasInsurance false.
            migrationBuilder.AddColumn<bool>(
                name: "HasInsurance",
                table: "SalDefs",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Identity "1, 1" makes the database assign Id starting at 1 and rising by 1 per
            // insert. Title and CancelDate are the only nullable columns, so every other value
            // must be supplied on insert. The DECIMAL(18,2) columns store amounts with two decimal
            // places.
            migrationBuilder.CreateTable(
                name: "SalPersonelContracts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    StartDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    EndDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    PersonelId = table.Column<int>(type: "int", nullable: false),
                    Title = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    BaseMonthlySalary = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    ConstDailySalary = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    ConstHourlySalary = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    OtherAdvantages = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    CertificatePayment = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    CancelDate = table.Column<DateTime>(type: "datetime2", nullable: true),
                    ContractType = table.Column<int>(type: "int", nullable: false),
                    InsuranceBase = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    MaskanPercent = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    SarparastiRight = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    TakmiliInsurance = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    TaxFreeMonthlySalary = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    TaxFreeRate = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    ChildrenRight = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    BonRight = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    MarriageRight = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    AttractionPayment = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    HasInsurance = table.Column<bool>(type: "bit", nullable: false),
                    MonthlyHours = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    MonthlyVacationDays = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    MonthlyVacationHours = table.Column<decimal>(type: "DECIMAL(18,2)", nullable: false),
                    CreatorUserId = table.Column<int>(type: "int", nullable: false),
                    IsDeleted = table.Column<bool>(type: "bit", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "datetime2", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // Id alone is the key, so nothing here stops one person from having several
                    // contracts.
                    table.PrimaryKey("PK_SalPersonelContracts", x => x.Id);
                    // Restrict makes deleting a SalPersonels row fail while any contract still
                    // references it, instead of cascading. Because PersonelId is non-nullable,
                    // each contract must point at an existing person.
                    table.ForeignKey(
                        name: "FK_SalPersonelContracts_SalPersonels_PersonelId",
                        column: x => x.PersonelId,
                        principalTable: "SalPersonels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // This non-unique index on PersonelId speeds finding a person's contracts and the
            // reference check made when a SalPersonels row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_SalPersonelContracts_PersonelId",
                table: "SalPersonelContracts",
                column: "PersonelId");
        }
    }
}
