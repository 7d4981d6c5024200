/*
 * Entity Framework Core migration that adds a required boolean IsFormal column to TrPreOrders in
 * Up and removes it in Down.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using Velviria.Libs.Data;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230204113030_preorder_isFormal")]
    public partial class preorder_isFormal : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default fills the new non-null bit column on rows that already exist.
            migrationBuilder.AddColumn<bool>(
                name: "IsFormal",
                table: "TrPreOrders",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored IsFormal value, so a later Up restores
            // false everywhere.
            migrationBuilder.DropColumn(
                name: "IsFormal",
                table: "TrPreOrders");
        }
    }
}
