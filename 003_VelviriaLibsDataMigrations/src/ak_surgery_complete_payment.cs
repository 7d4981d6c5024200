/*
 * Adds a non-nullable boolean IsCompletePayment column to the AkSurgery table when the migration
 * is applied, and drops it again when the migration is reverted.
 */
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230812101501_ak_surgery_complete_payment")]
    /// <inheritdoc />
    public partial class ak_surgery_complete_payment : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the false default fills it for rows already in the
            // table.
            migrationBuilder.AddColumn<bool>(
                name: "IsCompletePayment",
                table: "AkSurgery",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverting discards every value stored in this column.
            migrationBuilder.DropColumn(
                name: "IsCompletePayment",
                table: "AkSurgery");
        }
    }
}
