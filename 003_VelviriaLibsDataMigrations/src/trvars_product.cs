/*
 * Adds a TrProductVars table that links rows of TrProducts to rows of TrVariables, each link
 * carrying an Important flag and add and modify timestamps. Up creates the table, its keys and
 * indexes, and Down removes them again.
 */
using System;
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations;

[DbContext(typeof(DatabaseContext))]
[Migration("20221220154005_trvars_product")]
public partial class trvars_product : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Id is an SQL Server identity with seed 1 and step 1, and since no column sets nullable,
        // every column is NOT NULL.
        migrationBuilder.CreateTable(
            "TrProductVars",
            table => new
            {
                Id = table.Column<int>("int").Annotation("SqlServer:Identity", "1, 1"),
                ProductId = table.Column<int>("int"),
                VarId = table.Column<int>("int"),
                Important = table.Column<bool>("bit"),
                AddDate = table.Column<DateTime>("datetime2"),
                ModDate = table.Column<DateTime>("datetime2"),
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_TrProductVars", x => x.Id);
                // Deleting a product or a variable cascades to its link rows, while updates to a
                // referenced Id take no action.
                table.ForeignKey(
                    "FK_TrProductVars_TrProducts_ProductId",
                    x => x.ProductId,
                    "TrProducts",
                    "Id",
                    null,
                    ReferentialAction.NoAction,
                    ReferentialAction.Cascade);
                table.ForeignKey(
                    "FK_TrProductVars_TrVariables_VarId",
                    x => x.VarId,
                    "TrVariables",
                    "Id",
                    null,
                    ReferentialAction.NoAction,
                    ReferentialAction.Cascade);
            });

        // Each foreign key column gets its own index, so lookups by product or by variable avoid
        // scanning the table.
        migrationBuilder.CreateIndex(
            "IX_TrProductVars_ProductId",
            "TrProductVars",
            "ProductId");

        migrationBuilder.CreateIndex(
            "IX_TrProductVars_VarId",
            "TrProductVars",
            "VarId");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the table also drops its keys and indexes, so Down needs no separate steps.
        migrationBuilder.DropTable(
            "TrProductVars");
    }
}
