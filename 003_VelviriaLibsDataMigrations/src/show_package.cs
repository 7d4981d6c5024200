/*
 * An Entity Framework Core migration that adds a boolean ShowPackage column to the
 * TrSellFactorArticles table and removes it again on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20221025115532_show_package")]
    public partial class show_package : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the default of false fills it for rows already in the
            // table.
            migrationBuilder.AddColumn<bool>(
                name: "ShowPackage",
                table: "TrSellFactorArticles",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any stored ShowPackage values.
            migrationBuilder.DropColumn(
                name: "ShowPackage",
                table: "TrSellFactorArticles");
        }
    }
}
