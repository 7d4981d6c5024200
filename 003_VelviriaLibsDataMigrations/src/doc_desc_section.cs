/*
 * Entity Framework Core migration that adds a required integer DocSection column to the
 * AccDocAutoDescs table, and removes it again when rolled back; Down exactly reverses Up.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20221203161340_doc_desc_section")]
    public partial class doc_desc_section : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column allows no nulls, any rows already in the table receive the
            // default value 0.
            migrationBuilder.AddColumn<int>(
                name: "DocSection",
                table: "AccDocAutoDescs",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any DocSection values stored after Up ran are lost when the column is dropped.
            migrationBuilder.DropColumn(
                name: "DocSection",
                table: "AccDocAutoDescs");
        }
    }
}
