/*
 * Moves a field between two tables: Up drops the decimal Received column from AkSurgeryServices
 * and adds a required int ReceiveType column to AkSurgeryReceives, and Down undoes both steps in
 * reverse order.
 */
#pragma warning disable CS8618
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Velviria.Models.Enums;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230809125756_ak_surgery_2")]
    public partial class ak_surgery_2 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column deletes every stored Received amount, and Down cannot bring
            // those values back.
            migrationBuilder.DropColumn(
             name: "Received",
            table: "AkSurgeryServices");
            // The column is required, so the default of 0 supplies a value for rows that already
            // exist.
            migrationBuilder.AddColumn<int>(
                name: "ReceiveType",
                table: "AkSurgeryReceives",
                type: "int",
               nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "ReceiveType",
                table: "AkSurgeryReceives");
            // Every restored row gets 0.00 here rather than its earlier amount.
            migrationBuilder.AddColumn<decimal>(
                name: "Received",
                table: "AkSurgeryServices",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0.0m);
        }
    }
}
