/*
 * Adds a self-reference to the FacFormulaComponents table, so one component row can point at
 * another row of the same table, and adds a boolean flag column. Down undoes these steps in
 * reverse dependency order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240306084409_fac_alternative_components")]
    public partial class fac_alternative_components : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the default value of false is what every existing row
            // receives when the column is added.
            migrationBuilder.AddColumn<bool>(
                name: "IsMainComponent",
                table: "FacFormulaComponents",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Nullable, so existing rows and rows that point at no other component keep null here.
            migrationBuilder.AddColumn<int>(
                name: "MainComponentId",
                table: "FacFormulaComponents",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_FacFormulaComponents_MainComponentId",
                table: "FacFormulaComponents",
                column: "MainComponentId");

            // The principal is the same table's Id column, and onDelete is left at the method's
            // default.
            migrationBuilder.AddForeignKey(
                name: "FK_FacFormulaComponents_FacFormulaComponents_MainComponentId",
                table: "FacFormulaComponents",
                column: "MainComponentId",
                principalTable: "FacFormulaComponents",
                principalColumn: "Id");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key is removed first, because the index and the column it uses cannot be
            // dropped while the constraint still depends on them.
            migrationBuilder.DropForeignKey(
                name: "FK_FacFormulaComponents_FacFormulaComponents_MainComponentId",
                table: "FacFormulaComponents");

            migrationBuilder.DropIndex(
                name: "IX_FacFormulaComponents_MainComponentId",
                table: "FacFormulaComponents");

            migrationBuilder.DropColumn(
                name: "IsMainComponent",
                table: "FacFormulaComponents");

            migrationBuilder.DropColumn(
                name: "MainComponentId",
                table: "FacFormulaComponents");
        }
    }
}
