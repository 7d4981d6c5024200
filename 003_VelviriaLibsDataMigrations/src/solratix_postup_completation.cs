/*
 * Extends two existing tables with new columns and lets the change be undone. Up adds eight
 * columns to AkSurgeryReports and four to AkPostupCheckLists; Down drops exactly those twelve,
 * returning both tables to their earlier shape. Entity Framework Core runs Up when the database
 * migrates forward past this migration and Down when it is rolled back. The DbContext attribute
 * binds it to DatabaseContext, and the column types are SQL Server types.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20231203134944_solratix_postup_completation")]
    /// <inheritdoc />
    public partial class solratix_postup_completation : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The text columns are nullable, so rows already in the table simply get NULL and no
            // default value is needed.
            migrationBuilder.AddColumn<string>(
                name: "CustomResult",
                table: "AkSurgeryReports",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CustomRisk",
                table: "AkSurgeryReports",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CustomSpecial",
                table: "AkSurgeryReports",
                type: "nvarchar(max)",
                nullable: true);

            // HasRisk is the only non-nullable column added here. The defaultValue of false fills
            // it in for rows that already exist; SQL Server refuses a NOT NULL column without a
            // default on a table that holds rows.
            migrationBuilder.AddColumn<bool>(
                name: "HasRisk",
                table: "AkSurgeryReports",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // These four int columns are nullable, so existing rows read NULL rather than 0, and
            // code reading them must handle a missing value.
            migrationBuilder.AddColumn<int>(
                name: "LatestStatus",
                table: "AkSurgeryReports",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "Results",
                table: "AkSurgeryReports",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "Risks",
                table: "AkSurgeryReports",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "Specials",
                table: "AkSurgeryReports",
                type: "int",
                nullable: true);

            // The four columns for AkPostupCheckLists are all nullable text, so existing check
            // list rows receive NULL.
            migrationBuilder.AddColumn<string>(
                name: "CustomAction",
                table: "AkPostupCheckLists",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CustomDrug",
                table: "AkPostupCheckLists",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CustomRisk",
                table: "AkPostupCheckLists",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CustomSpecial",
                table: "AkPostupCheckLists",
                type: "nvarchar(max)",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down follows the same order Up used; no added column refers to another, so the order
            // carries no constraint. Dropping a column deletes whatever values were stored in it,
            // so rolling back loses that data.
            migrationBuilder.DropColumn(
                name: "CustomResult",
                table: "AkSurgeryReports");

            migrationBuilder.DropColumn(
                name: "CustomRisk",
                table: "AkSurgeryReports");

            migrationBuilder.DropColumn(
                name: "CustomSpecial",
                table: "AkSurgeryReports");

            migrationBuilder.DropColumn(
                name: "HasRisk",
                table: "AkSurgeryReports");

            migrationBuilder.DropColumn(
                name: "LatestStatus",
                table: "AkSurgeryReports");

            migrationBuilder.DropColumn(
                name: "Results",
                table: "AkSurgeryReports");

            migrationBuilder.DropColumn(
                name: "Risks",
                table: "AkSurgeryReports");

            migrationBuilder.DropColumn(
                name: "Specials",
                table: "AkSurgeryReports");

            // Each of these names is matched with its own table, because CustomRisk and
            // CustomSpecial exist on both tables and are dropped separately.
            migrationBuilder.DropColumn(
                name: "CustomAction",
                table: "AkPostupCheckLists");

            migrationBuilder.DropColumn(
                name: "CustomDrug",
                table: "AkPostupCheckLists");

            migrationBuilder.DropColumn(
                name: "CustomRisk",
                table: "AkPostupCheckLists");

            migrationBuilder.DropColumn(
                name: "CustomSpecial",
                table: "AkPostupCheckLists");
        }
    }
}
