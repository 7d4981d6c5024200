/*
 * Applies a schema change through EF Core's MigrationBuilder: Up drops eight tables and the TxKind
 * column of MainLogs, together with their data, then adds four columns to TrTaxServiceFactors.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20231026132957_tax_service_edit")]
    public partial class tax_service_edit : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The drops run in the listed order, and each one removes the table along with every
            // row it holds.
            migrationBuilder.DropTable(
                name: "MivaroCatAmpers");

            migrationBuilder.DropTable(
                name: "MivaroDaqiFactorArticles");

            migrationBuilder.DropTable(
                name: "MivaroGuarantees");

            migrationBuilder.DropTable(
                name: "MivaroProductAmpers");

            migrationBuilder.DropTable(
                name: "MivaroSellFactorDaqiItems");

            migrationBuilder.DropTable(
                name: "MivaroSettings");

            migrationBuilder.DropTable(
                name: "MivaroDaqiFactors");

            migrationBuilder.DropTable(
                name: "MivaroSellFactorProps");

            // Removing TxKind discards its stored value in every MainLogs row.
            migrationBuilder.DropColumn(
                name: "TxKind",
                table: "MainLogs");

            // This column is nullable, so rows already in the table get NULL for EditDate instead
            // of needing a value.
            migrationBuilder.AddColumn<DateTime>(
                name: "EditDate",
                table: "TrTaxServiceFactors",
                type: "datetime2",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "EditTaxId",
                table: "TrTaxServiceFactors",
                type: "nvarchar(max)",
                nullable: true);

            // A non-nullable column needs a default to fill existing rows, so each of them starts
            // with TaxFactorStatus 0.
            migrationBuilder.AddColumn<int>(
                name: "TaxFactorStatus",
                table: "TrTaxServiceFactors",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Like EditTaxId, TaxId is a nullable nvarchar(max) column, so existing rows hold NULL
            // for it.
            migrationBuilder.AddColumn<string>(
                name: "TaxId",
                table: "TrTaxServiceFactors",
                type: "nvarchar(max)",
                nullable: true);
        }
    }
}
