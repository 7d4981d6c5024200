/*
 * Schema migration that adds nullable date columns to FacProductions, a card number and a deposit
 * date to both AkTurnReceives and AkSurgeryReceives, and changes the RequestId index on
 * FacProductions from unique to non-unique. Up applies these changes, and Down reverses them in
 * the same order by dropping the added columns and restoring the unique filtered index.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Velviria.Libs.Data;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240307133438_ak-deposit-date")]
    public partial class akdepositdate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The index is dropped and recreated because its uniqueness changes. Dropping it first
            // lets the new definition reuse the same name.
            migrationBuilder.DropIndex(
                name: "IX_FacProductions_RequestId",
                table: "FacProductions");

            // Every added column is nullable, so existing rows receive NULL and no default value
            // is needed.
            migrationBuilder.AddColumn<DateTime>(
                name: "FromDate",
                table: "FacProductions",
                type: "datetime2",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "UntilDate",
                table: "FacProductions",
                type: "datetime2",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CardNumber",
                table: "AkTurnReceives",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "DepositDate",
                table: "AkTurnReceives",
                type: "datetime2",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CardNumber",
                table: "AkSurgeryReceives",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "DepositDate",
                table: "AkSurgeryReceives",
                type: "datetime2",
                nullable: true);

            // This index is created without the unique flag, so after Up several FacProductions
            // rows may share a RequestId.
            migrationBuilder.CreateIndex(
                name: "IX_FacProductions_RequestId",
                table: "FacProductions",
                column: "RequestId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_FacProductions_RequestId",
                table: "FacProductions");

            // Dropping these columns discards any values written to them since Up ran.
            migrationBuilder.DropColumn(
                name: "FromDate",
                table: "FacProductions");

            migrationBuilder.DropColumn(
                name: "UntilDate",
                table: "FacProductions");

            migrationBuilder.DropColumn(
                name: "CardNumber",
                table: "AkTurnReceives");

            migrationBuilder.DropColumn(
                name: "DepositDate",
                table: "AkTurnReceives");

            migrationBuilder.DropColumn(
                name: "CardNumber",
                table: "AkSurgeryReceives");

            migrationBuilder.DropColumn(
                name: "DepositDate",
                table: "AkSurgeryReceives");

            // This restores uniqueness over non-null RequestId values only. If two rows share a
            // non-null RequestId by the time of rollback, creating this index fails.
            migrationBuilder.CreateIndex(
                name: "IX_FacProductions_RequestId",
                table: "FacProductions",
                column: "RequestId",
                unique: true,
                filter: "[RequestId] IS NOT NULL");
        }
    }
}
