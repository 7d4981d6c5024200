/*
 * Entity Framework Core migration that adds a required integer ProductionReason column to the
 * PrProductions table in Up and drops it again in Down on rollback.
 */
namespace Velviria.Libs.Data.Migrations {
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;

    [DbContext(typeof(DatabaseContext))]
    [Migration("20220519124721_production-reasons")]
    public partial class productionreasons : Migration {
        protected override void Up(MigrationBuilder migrationBuilder) {
            // The default of 0 fills rows already in the table, since the column allows no nulls.
            migrationBuilder.AddColumn<int>(
                name: "ProductionReason",
                table: "PrProductions",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder) {
            // Any stored values are lost here, and running Up again sets every row back to 0.
            migrationBuilder.DropColumn(
                name: "ProductionReason",
                table: "PrProductions");
        }
    }
}
