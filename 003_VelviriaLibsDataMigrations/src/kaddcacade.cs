/*
 * Entity Framework Core migration that rebuilds the foreign key from
 * MivaroDaqiFactorArticles.DaqiFactorId to MivaroDaqiFactors.Id, changing only its delete rule. Up
 * makes it Cascade and Down returns it to Restrict, each by dropping and re-adding the key under
 * the same name.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220412120726_k-add-cacade")]
    public partial class kaddcacade : Migration
    {
        /// <summary>
        /// Switches the invoice-to-line-item key to cascade, so deleting a row in MivaroDaqiFactors
        /// also deletes its MivaroDaqiFactorArticles rows.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old constraint is dropped first because the re-added one reuses its name, and
            // two constraints with one name would clash.
            migrationBuilder.DropForeignKey(
                name: "FK_MivaroDaqiFactorArticles_MivaroDaqiFactors_DaqiFactorId",
                table: "MivaroDaqiFactorArticles");

            // With Cascade, deleting the MivaroDaqiFactors row with Id 5 also removes every
            // article row whose DaqiFactorId is 5.
            migrationBuilder.AddForeignKey(
                name: "FK_MivaroDaqiFactorArticles_MivaroDaqiFactors_DaqiFactorId",
                table: "MivaroDaqiFactorArticles",
                column: "DaqiFactorId",
                principalTable: "MivaroDaqiFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Same drop-then-add order as Up, for the same name reuse.
            migrationBuilder.DropForeignKey(
                name: "FK_MivaroDaqiFactorArticles_MivaroDaqiFactors_DaqiFactorId",
                table: "MivaroDaqiFactorArticles");

            // With Restrict, the database rejects deleting a MivaroDaqiFactors row while any
            // article row still points to it, so those rows must go first.
            migrationBuilder.AddForeignKey(
                name: "FK_MivaroDaqiFactorArticles_MivaroDaqiFactors_DaqiFactorId",
                table: "MivaroDaqiFactorArticles",
                column: "DaqiFactorId",
                principalTable: "MivaroDaqiFactors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
