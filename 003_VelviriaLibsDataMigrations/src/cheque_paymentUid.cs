/*
 * EF Core migration that adds a non-null integer PaymentUId column to ExCheques and backfills it
 * from UId for rows marked as ours.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220714135048_cheque_paymentUid")]
    public partial class cheque_paymentUid : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<int>(
                name: "PaymentUId",
                table: "ExCheques",
                type: "int",
                nullable: false,
                defaultValue: 0);
			// Must run after AddColumn so the column exists. Rows with IsOurs = 1 get their own
			// UId; all other rows keep the default 0.
			migrationBuilder.Sql("UPDATE ExCheques SET PaymentUId = UId WHERE IsOurs = 1");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards the backfilled values.
            migrationBuilder.DropColumn(
                name: "PaymentUId",
                table: "ExCheques");
        }
    }
}
