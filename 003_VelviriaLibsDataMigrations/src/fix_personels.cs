/*
 * An EF Core migration that adds a nullable WorkPlace text column to SalPersonels and changes the
 * table's two foreign keys, to FloatPersons and SalRoles, from Restrict to Cascade delete. Up and
 * Down mirror each other: each drops both keys, changes the column, then recreates the keys with
 * the other delete rule, so running Down after Up restores Restrict and removes the column with
 * its data.
 */
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20221217070607_fix_personels")]
    public partial class fix_personels : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A key's delete rule can't be changed in place, so both keys are dropped here and
            // re-added below under the same names.
            migrationBuilder.DropForeignKey(
                name: "FK_SalPersonels_FloatPersons_FloatPersonId",
                table: "SalPersonels");

            migrationBuilder.DropForeignKey(
                name: "FK_SalPersonels_SalRoles_SalRoleId",
                table: "SalPersonels");

            // Nullable, so existing rows get null and no default value is needed.
            migrationBuilder.AddColumn<string>(
                name: "WorkPlace",
                table: "SalPersonels",
                type: "nvarchar(max)",
                nullable: true);

            // With Cascade, deleting a FloatPersons row also deletes the SalPersonels rows that
            // reference it.
            migrationBuilder.AddForeignKey(
                name: "FK_SalPersonels_FloatPersons_FloatPersonId",
                table: "SalPersonels",
                column: "FloatPersonId",
                principalTable: "FloatPersons",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Same cascade rule for roles: deleting a SalRoles row removes the personnel rows that
            // use it.
            migrationBuilder.AddForeignKey(
                name: "FK_SalPersonels_SalRoles_SalRoleId",
                table: "SalPersonels",
                column: "SalRoleId",
                principalTable: "SalRoles",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_SalPersonels_FloatPersons_FloatPersonId",
                table: "SalPersonels");

            migrationBuilder.DropForeignKey(
                name: "FK_SalPersonels_SalRoles_SalRoleId",
                table: "SalPersonels");

            // Dropping the column discards any WorkPlace values stored since Up ran.
            migrationBuilder.DropColumn(
                name: "WorkPlace",
                table: "SalPersonels");

            // With Restrict, deleting a referenced FloatPersons or SalRoles row fails while
            // SalPersonels rows still point to it.
            migrationBuilder.AddForeignKey(
                name: "FK_SalPersonels_FloatPersons_FloatPersonId",
                table: "SalPersonels",
                column: "FloatPersonId",
                principalTable: "FloatPersons",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_SalPersonels_SalRoles_SalRoleId",
                table: "SalPersonels",
                column: "SalRoleId",
                principalTable: "SalRoles",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
