/*
 * Adds a required integer SaleMaliId column to ten transaction and production tables and ties
 * every existing and future row to a row of MainSaleMali. Up runs in three phases: it adds the
 * columns with a placeholder of 0, back-fills every existing row with the lowest MainSaleMali Id,
 * and only then builds an index and a foreign key per table. The foreign keys can only be created
 * once the back-fill has replaced the placeholder values. Down undoes the phases in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations;

[DbContext(typeof(DatabaseContext))]
[Migration("20230304132338_sale_malis")]
public partial class sale_malis : Migration {
    /// <summary>
    /// Runs the three phases in a fixed order: columns, data back-fill, then indexes and foreign
    /// keys. Moving the AddForeignKey calls above the UPDATE statements would make the constraint
    /// check run against rows still holding 0. The constraint would then be created only if
    /// MainSaleMali happened to contain an Id of 0.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder) {
        // The column is non-nullable, so existing rows need some value at the moment it is added.
        // The default of 0 fills them until the UPDATE statements below overwrite it.
        migrationBuilder.AddColumn<int>(
            name: "SaleMaliId",
            table: "TrWarehouseTransfers",
            type: "int",
            nullable: false,
            defaultValue: 0);

        migrationBuilder.AddColumn<int>(
            name: "SaleMaliId",
            table: "TrWarehouseFactors",
            type: "int",
            nullable: false,
            defaultValue: 0);

        migrationBuilder.AddColumn<int>(
            name: "SaleMaliId",
            table: "TrSellFactors",
            type: "int",
            nullable: false,
            defaultValue: 0);

        migrationBuilder.AddColumn<int>(
            name: "SaleMaliId",
            table: "TrPreOrders",
            type: "int",
            nullable: false,
            defaultValue: 0);

        migrationBuilder.AddColumn<int>(
            name: "SaleMaliId",
            table: "TrFPMojudis",
            type: "int",
            nullable: false,
            defaultValue: 0);

        migrationBuilder.AddColumn<int>(
            name: "SaleMaliId",
            table: "TrBuyRequests",
            type: "int",
            nullable: false,
            defaultValue: 0);

        migrationBuilder.AddColumn<int>(
            name: "SaleMaliId",
            table: "TrBuyFactors",
            type: "int",
            nullable: false,
            defaultValue: 0);

        migrationBuilder.AddColumn<int>(
            name: "SaleMaliId",
            table: "TrBackOfSells",
            type: "int",
            nullable: false,
            defaultValue: 0);

        migrationBuilder.AddColumn<int>(
            name: "SaleMaliId",
            table: "TrBackOfBuys",
            type: "int",
            nullable: false,
            defaultValue: 0);

        // PrProductions is the tenth and last table to get the column. The same ten tables appear,
        // in varying order, in every later block of Up and Down.
        migrationBuilder.AddColumn<int>(
            name: "SaleMaliId",
            table: "PrProductions",
            type: "int",
            nullable: false,
            defaultValue: 0);

        // Map all data to MainSaleMali
        migrationBuilder.Sql("UPDATE TrWarehouseTransfers SET SaleMaliId = (SELECT TOP 1 Id FROM MainSaleMali ORDER BY Id)");
        // Each UPDATE, including the one just above, has no WHERE clause, so it rewrites every row
        // of its table with the same scalar subquery result. The subquery uses SQL Server TOP 1
        // with ORDER BY Id, which picks the smallest Id. For example, if MainSaleMali holds Ids 3,
        // 7 and 12, every row in every table gets SaleMaliId 3. A table with no rows is simply
        // unaffected.
        migrationBuilder.Sql("UPDATE TrWarehouseFactors SET SaleMaliId = (SELECT TOP 1 Id FROM MainSaleMali ORDER BY Id)");
        migrationBuilder.Sql("UPDATE TrSellFactors SET SaleMaliId = (SELECT TOP 1 Id FROM MainSaleMali ORDER BY Id)");
        migrationBuilder.Sql("UPDATE TrPreOrders SET SaleMaliId = (SELECT TOP 1 Id FROM MainSaleMali ORDER BY Id)");
        migrationBuilder.Sql("UPDATE TrFPMojudis SET SaleMaliId = (SELECT TOP 1 Id FROM MainSaleMali ORDER BY Id)");
        migrationBuilder.Sql("UPDATE TrBuyRequests SET SaleMaliId = (SELECT TOP 1 Id FROM MainSaleMali ORDER BY Id)");
        migrationBuilder.Sql("UPDATE TrBuyFactors SET SaleMaliId = (SELECT TOP 1 Id FROM MainSaleMali ORDER BY Id)");
        migrationBuilder.Sql("UPDATE TrBackOfSells SET SaleMaliId = (SELECT TOP 1 Id FROM MainSaleMali ORDER BY Id)");
        migrationBuilder.Sql("UPDATE TrBackOfBuys SET SaleMaliId = (SELECT TOP 1 Id FROM MainSaleMali ORDER BY Id)");
        // If MainSaleMali has no rows, the subquery yields NULL. Assigning NULL to the NOT NULL
        // column makes the UPDATE fail, so the migration stops before any index or foreign key is
        // created.
        migrationBuilder.Sql("UPDATE PrProductions SET SaleMaliId = (SELECT TOP 1 Id FROM MainSaleMali ORDER BY Id)");

        // One non-unique index per new column is created, following the IX_Table_Column naming
        // used throughout. Down looks these indexes up by the same names, so the two methods must
        // stay in step.
        migrationBuilder.CreateIndex(
            name: "IX_TrWarehouseTransfers_SaleMaliId",
            table: "TrWarehouseTransfers",
            column: "SaleMaliId");

        migrationBuilder.CreateIndex(
            name: "IX_TrWarehouseFactors_SaleMaliId",
            table: "TrWarehouseFactors",
            column: "SaleMaliId");

        migrationBuilder.CreateIndex(
            name: "IX_TrSellFactors_SaleMaliId",
            table: "TrSellFactors",
            column: "SaleMaliId");

        migrationBuilder.CreateIndex(
            name: "IX_TrPreOrders_SaleMaliId",
            table: "TrPreOrders",
            column: "SaleMaliId");

        migrationBuilder.CreateIndex(
            name: "IX_TrFPMojudis_SaleMaliId",
            table: "TrFPMojudis",
            column: "SaleMaliId");

        migrationBuilder.CreateIndex(
            name: "IX_TrBuyRequests_SaleMaliId",
            table: "TrBuyRequests",
            column: "SaleMaliId");

        migrationBuilder.CreateIndex(
            name: "IX_TrBuyFactors_SaleMaliId",
            table: "TrBuyFactors",
            column: "SaleMaliId");

        migrationBuilder.CreateIndex(
            name: "IX_TrBackOfSells_SaleMaliId",
            table: "TrBackOfSells",
            column: "SaleMaliId");

        migrationBuilder.CreateIndex(
            name: "IX_TrBackOfBuys_SaleMaliId",
            table: "TrBackOfBuys",
            column: "SaleMaliId");

        migrationBuilder.CreateIndex(
            name: "IX_PrProductions_SaleMaliId",
            table: "PrProductions",
            column: "SaleMaliId");

        // Each foreign key is added after the back-fill, so the existing rows already point at a
        // real MainSaleMali Id when the constraint is checked. With Restrict, deleting a
        // MainSaleMali row is refused while any row in these ten tables still references it.
        migrationBuilder.AddForeignKey(
            name: "FK_PrProductions_MainSaleMali_SaleMaliId",
            table: "PrProductions",
            column: "SaleMaliId",
            principalTable: "MainSaleMali",
            principalColumn: "Id",
            onDelete: ReferentialAction.Restrict);

        migrationBuilder.AddForeignKey(
            name: "FK_TrBackOfBuys_MainSaleMali_SaleMaliId",
            table: "TrBackOfBuys",
            column: "SaleMaliId",
            principalTable: "MainSaleMali",
            principalColumn: "Id",
            onDelete: ReferentialAction.Restrict);

        migrationBuilder.AddForeignKey(
            name: "FK_TrBackOfSells_MainSaleMali_SaleMaliId",
            table: "TrBackOfSells",
            column: "SaleMaliId",
            principalTable: "MainSaleMali",
            principalColumn: "Id",
            onDelete: ReferentialAction.Restrict);

        migrationBuilder.AddForeignKey(
            name: "FK_TrBuyFactors_MainSaleMali_SaleMaliId",
            table: "TrBuyFactors",
            column: "SaleMaliId",
            principalTable: "MainSaleMali",
            principalColumn: "Id",
            onDelete: ReferentialAction.Restrict);

        migrationBuilder.AddForeignKey(
            name: "FK_TrBuyRequests_MainSaleMali_SaleMaliId",
            table: "TrBuyRequests",
            column: "SaleMaliId",
            principalTable: "MainSaleMali",
            principalColumn: "Id",
            onDelete: ReferentialAction.Restrict);

        migrationBuilder.AddForeignKey(
            name: "FK_TrFPMojudis_MainSaleMali_SaleMaliId",
            table: "TrFPMojudis",
            column: "SaleMaliId",
            principalTable: "MainSaleMali",
            principalColumn: "Id",
            onDelete: ReferentialAction.Restrict);

        migrationBuilder.AddForeignKey(
            name: "FK_TrPreOrders_MainSaleMali_SaleMaliId",
            table: "TrPreOrders",
            column: "SaleMaliId",
            principalTable: "MainSaleMali",
            principalColumn: "Id",
            onDelete: ReferentialAction.Restrict);

        migrationBuilder.AddForeignKey(
            name: "FK_TrSellFactors_MainSaleMali_SaleMaliId",
            table: "TrSellFactors",
            column: "SaleMaliId",
            principalTable: "MainSaleMali",
            principalColumn: "Id",
            onDelete: ReferentialAction.Restrict);

        migrationBuilder.AddForeignKey(
            name: "FK_TrWarehouseFactors_MainSaleMali_SaleMaliId",
            table: "TrWarehouseFactors",
            column: "SaleMaliId",
            principalTable: "MainSaleMali",
            principalColumn: "Id",
            onDelete: ReferentialAction.Restrict);

        // This is the last of the ten foreign keys. Its name must match the one dropped in Down,
        // because DropForeignKey finds the constraint by name, not by column.
        migrationBuilder.AddForeignKey(
            name: "FK_TrWarehouseTransfers_MainSaleMali_SaleMaliId",
            table: "TrWarehouseTransfers",
            column: "SaleMaliId",
            principalTable: "MainSaleMali",
            principalColumn: "Id",
            onDelete: ReferentialAction.Restrict);
    }

    /// <summary>
    /// Reverses Up in the opposite dependency order: foreign keys first, then indexes, then the
    /// columns themselves. No data step is needed, because dropping the columns discards the
    /// SaleMaliId values.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder) {
        // The constraints are removed first because SQL Server refuses to drop a column that a
        // foreign key constraint still references. The constraints are identified by the exact
        // names given to them in Up.
        migrationBuilder.DropForeignKey(
            name: "FK_PrProductions_MainSaleMali_SaleMaliId",
            table: "PrProductions");

        migrationBuilder.DropForeignKey(
            name: "FK_TrBackOfBuys_MainSaleMali_SaleMaliId",
            table: "TrBackOfBuys");

        migrationBuilder.DropForeignKey(
            name: "FK_TrBackOfSells_MainSaleMali_SaleMaliId",
            table: "TrBackOfSells");

        migrationBuilder.DropForeignKey(
            name: "FK_TrBuyFactors_MainSaleMali_SaleMaliId",
            table: "TrBuyFactors");

        migrationBuilder.DropForeignKey(
            name: "FK_TrBuyRequests_MainSaleMali_SaleMaliId",
            table: "TrBuyRequests");

        migrationBuilder.DropForeignKey(
            name: "FK_TrFPMojudis_MainSaleMali_SaleMaliId",
            table: "TrFPMojudis");

        migrationBuilder.DropForeignKey(
            name: "FK_TrPreOrders_MainSaleMali_SaleMaliId",
            table: "TrPreOrders");

        migrationBuilder.DropForeignKey(
            name: "FK_TrSellFactors_MainSaleMali_SaleMaliId",
            table: "TrSellFactors");

        migrationBuilder.DropForeignKey(
            name: "FK_TrWarehouseFactors_MainSaleMali_SaleMaliId",
            table: "TrWarehouseFactors");

        migrationBuilder.DropForeignKey(
            name: "FK_TrWarehouseTransfers_MainSaleMali_SaleMaliId",
            table: "TrWarehouseTransfers");

        // The indexes are dropped before the columns because SQL Server will not drop a column
        // that an index still depends on.
        migrationBuilder.DropIndex(
            name: "IX_TrWarehouseTransfers_SaleMaliId",
            table: "TrWarehouseTransfers");

        migrationBuilder.DropIndex(
            name: "IX_TrWarehouseFactors_SaleMaliId",
            table: "TrWarehouseFactors");

        migrationBuilder.DropIndex(
            name: "IX_TrSellFactors_SaleMaliId",
            table: "TrSellFactors");

        migrationBuilder.DropIndex(
            name: "IX_TrPreOrders_SaleMaliId",
            table: "TrPreOrders");

        migrationBuilder.DropIndex(
            name: "IX_TrFPMojudis_SaleMaliId",
            table: "TrFPMojudis");

        migrationBuilder.DropIndex(
            name: "IX_TrBuyRequests_SaleMaliId",
            table: "TrBuyRequests");

        migrationBuilder.DropIndex(
            name: "IX_TrBuyFactors_SaleMaliId",
            table: "TrBuyFactors");

        migrationBuilder.DropIndex(
            name: "IX_TrBackOfSells_SaleMaliId",
            table: "TrBackOfSells");

        migrationBuilder.DropIndex(
            name: "IX_TrBackOfBuys_SaleMaliId",
            table: "TrBackOfBuys");

        migrationBuilder.DropIndex(
            name: "IX_PrProductions_SaleMaliId",
            table: "PrProductions");

        // Dropping the column loses whatever SaleMaliId values rows held at this point. Running Up
        // again does not restore them; it assigns the lowest MainSaleMali Id to every row anew.
        migrationBuilder.DropColumn(
            name: "SaleMaliId",
            table: "TrWarehouseTransfers");

        migrationBuilder.DropColumn(
            name: "SaleMaliId",
            table: "TrWarehouseFactors");

        migrationBuilder.DropColumn(
            name: "SaleMaliId",
            table: "TrSellFactors");

        migrationBuilder.DropColumn(
            name: "SaleMaliId",
            table: "TrPreOrders");

        migrationBuilder.DropColumn(
            name: "SaleMaliId",
            table: "TrFPMojudis");

        migrationBuilder.DropColumn(
            name: "SaleMaliId",
            table: "TrBuyRequests");

        migrationBuilder.DropColumn(
            name: "SaleMaliId",
            table: "TrBuyFactors");

        migrationBuilder.DropColumn(
            name: "SaleMaliId",
            table: "TrBackOfSells");

        migrationBuilder.DropColumn(
            name: "SaleMaliId",
            table: "TrBackOfBuys");

        // PrProductions is the last column removed. After this step, the ten tables have the same
        // shape as before Up ran.
        migrationBuilder.DropColumn(
            name: "SaleMaliId",
            table: "PrProductions");
    }
}
