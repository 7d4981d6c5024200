using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230519082910_service_factor_doc_reference")]
    public partial class service_factor_doc_reference : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<int>(
                name: "ServiceFactorId",
                table: "AccDocReferences",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_ServiceFactorId",
                table: "AccDocReferences",
                column: "ServiceFactorId");

            migrationBuilder.AddForeignKey(
                name: "FK_AccDocReferences_TrServiceFactors_ServiceFactorId",
                table: "AccDocReferences",
                column: "ServiceFactorId",
                principalTable: "TrServiceFactors",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_AccDocReferences_TrServiceFactors_ServiceFactorId",
                table: "AccDocReferences");

            migrationBuilder.DropIndex(
                name: "IX_AccDocReferences_ServiceFactorId",
                table: "AccDocReferences");

            migrationBuilder.DropColumn(
                name: "ServiceFactorId",
                table: "AccDocReferences");
        }
    }
}
