/*
 * Adds a non-null UserUnitId int column to six article tables, indexes it, fills it from each
 * row's UnitId and ties it to TrUnits by a foreign key. It also creates a separate MainSettings
 * table with an identity key and two non-null bit flags. Up must keep its order: add the columns,
 * then copy UnitId into them, then add the constraints, which check the copied values. Down undoes
 * the work in reverse: it drops the foreign keys, then the MainSettings table, then the indexes,
 * and lastly the columns.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220420193110_userUnit")]
    public partial class userUnit : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A non-null column added to a table that already has rows needs a default. Existing
            // rows get 1 here, and the UPDATE statements before the foreign keys replace it with
            // each row's UnitId. New rows inserted without a value also get 1.
            migrationBuilder.AddColumn<int>(
                name: "UserUnitId",
                table: "TrWarehouseTransferArticles",
                type: "int",
                nullable: false,
                defaultValue: 1);

            // Each of the remaining article tables gets the same column and the same default 1, so
            // all six tables start from the same state before the copy below.
            migrationBuilder.AddColumn<int>(
                name: "UserUnitId",
                table: "TrWarehouseFactorArticles",
                type: "int",
                nullable: false,
                defaultValue: 1);

            migrationBuilder.AddColumn<int>(
                name: "UserUnitId",
                table: "TrSellFactorArticles",
                type: "int",
                nullable: false,
                defaultValue: 1);

            migrationBuilder.AddColumn<int>(
                name: "UserUnitId",
                table: "TrPreOrderArticles",
                type: "int",
                nullable: false,
                defaultValue: 1);

            migrationBuilder.AddColumn<int>(
                name: "UserUnitId",
                table: "TrBuyRequestArticles",
                type: "int",
                nullable: false,
                defaultValue: 1);

            migrationBuilder.AddColumn<int>(
                name: "UserUnitId",
                table: "TrBuyFactorArticles",
                type: "int",
                nullable: false,
                defaultValue: 1);

            // MainSettings does not depend on the new UserUnitId columns. Because the table is new
            // and empty, its two bit columns need no default to be non-null.
            migrationBuilder.CreateTable(
                name: "MainSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ApplyPeriodMandatory = table.Column<bool>(type: "bit", nullable: false),
                    DefaultUnitApply = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // MainSettings is keyed only by this identity Id. Nothing here limits the
                    // table to one row.
                    table.PrimaryKey("PK_MainSettings", x => x.Id);
                });

            // EF Core by convention gives each foreign key column an index. The index speeds up
            // joins from articles to units and the search for referencing rows when a TrUnits row
            // is deleted. Building it before the copy means the UPDATE statements below also
            // maintain it.
            migrationBuilder.CreateIndex(
                name: "IX_TrWarehouseTransferArticles_UserUnitId",
                table: "TrWarehouseTransferArticles",
                column: "UserUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_TrWarehouseFactorArticles_UserUnitId",
                table: "TrWarehouseFactorArticles",
                column: "UserUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_TrSellFactorArticles_UserUnitId",
                table: "TrSellFactorArticles",
                column: "UserUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_TrPreOrderArticles_UserUnitId",
                table: "TrPreOrderArticles",
                column: "UserUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_TrBuyRequestArticles_UserUnitId",
                table: "TrBuyRequestArticles",
                column: "UserUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_TrBuyFactorArticles_UserUnitId",
                table: "TrBuyFactorArticles",
                column: "UserUnitId");

            // The copies run before the foreign keys are added, so each existing article row
            // holds its own unit, not the default 1, when the constraints check the rows.
            migrationBuilder.Sql("UPDATE TrSellFactorArticles SET UserUnitId = UnitId");
            // No UPDATE has a WHERE clause, so every existing row is rewritten. For example, a row
            // with UnitId 7 goes from the default 1 to UserUnitId 7. Rows inserted after this
            // migration keep whatever value the application writes.
            migrationBuilder.Sql("UPDATE TrBuyFactorArticles SET UserUnitId = UnitId");
            migrationBuilder.Sql("UPDATE TrBuyRequestArticles SET UserUnitId = UnitId");
            migrationBuilder.Sql("UPDATE TrPreOrderArticles SET UserUnitId = UnitId");
            migrationBuilder.Sql("UPDATE TrWarehouseFactorArticles SET UserUnitId = UnitId");
            // This is the last of the six copies. After it, no existing row still depends on the
            // default 1 naming a real unit.
            migrationBuilder.Sql("UPDATE TrWarehouseTransferArticles SET UserUnitId = UnitId");

            // The foreign key is checked against the rows as they stand, each holding the UnitId
            // copied above, which already names a row of TrUnits.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyFactorArticles_TrUnits_UserUnitId",
                table: "TrBuyFactorArticles",
                column: "UserUnitId",
                principalTable: "TrUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);

            // With NoAction, deleting a TrUnits row still named by any article's UserUnitId fails
            // instead of cascading. The same holds for each of the six constraints.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyRequestArticles_TrUnits_UserUnitId",
                table: "TrBuyRequestArticles",
                column: "UserUnitId",
                principalTable: "TrUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);

            migrationBuilder.AddForeignKey(
                name: "FK_TrPreOrderArticles_TrUnits_UserUnitId",
                table: "TrPreOrderArticles",
                column: "UserUnitId",
                principalTable: "TrUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);

            // This constraint names its table and column in the FK_ prefix pattern that Down uses
            // to find it. Renaming it here without renaming it in Down would make the rollback
            // fail.
            migrationBuilder.AddForeignKey(
                name: "FK_TrSellFactorArticles_TrUnits_UserUnitId",
                table: "TrSellFactorArticles",
                column: "UserUnitId",
                principalTable: "TrUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);

            migrationBuilder.AddForeignKey(
                name: "FK_TrWarehouseFactorArticles_TrUnits_UserUnitId",
                table: "TrWarehouseFactorArticles",
                column: "UserUnitId",
                principalTable: "TrUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);

            migrationBuilder.AddForeignKey(
                name: "FK_TrWarehouseTransferArticles_TrUnits_UserUnitId",
                table: "TrWarehouseTransferArticles",
                column: "UserUnitId",
                principalTable: "TrUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);

        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign keys are dropped first because SQL Server will not drop a column that a
            // constraint still references.
            migrationBuilder.DropForeignKey(
                name: "FK_TrBuyFactorArticles_TrUnits_UserUnitId",
                table: "TrBuyFactorArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrBuyRequestArticles_TrUnits_UserUnitId",
                table: "TrBuyRequestArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrPreOrderArticles_TrUnits_UserUnitId",
                table: "TrPreOrderArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrSellFactorArticles_TrUnits_UserUnitId",
                table: "TrSellFactorArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrWarehouseFactorArticles_TrUnits_UserUnitId",
                table: "TrWarehouseFactorArticles");

            migrationBuilder.DropForeignKey(
                name: "FK_TrWarehouseTransferArticles_TrUnits_UserUnitId",
                table: "TrWarehouseTransferArticles");

            // Dropping MainSettings discards its rows. Since no other table refers to it, its
            // place in this order does not matter.
            migrationBuilder.DropTable(
                name: "MainSettings");

            // SQL Server also refuses to drop a column that an index covers, so the indexes go
            // before the columns.
            migrationBuilder.DropIndex(
                name: "IX_TrWarehouseTransferArticles_UserUnitId",
                table: "TrWarehouseTransferArticles");

            migrationBuilder.DropIndex(
                name: "IX_TrWarehouseFactorArticles_UserUnitId",
                table: "TrWarehouseFactorArticles");

            migrationBuilder.DropIndex(
                name: "IX_TrSellFactorArticles_UserUnitId",
                table: "TrSellFactorArticles");

            migrationBuilder.DropIndex(
                name: "IX_TrPreOrderArticles_UserUnitId",
                table: "TrPreOrderArticles");

            migrationBuilder.DropIndex(
                name: "IX_TrBuyRequestArticles_UserUnitId",
                table: "TrBuyRequestArticles");

            migrationBuilder.DropIndex(
                name: "IX_TrBuyFactorArticles_UserUnitId",
                table: "TrBuyFactorArticles");

            // Dropping the columns loses every stored UserUnitId. Running Up again copies UnitId
            // afresh, so a row whose UserUnitId had been set to a different unit comes back equal
            // to its UnitId.
            migrationBuilder.DropColumn(
                name: "UserUnitId",
                table: "TrWarehouseTransferArticles");

            migrationBuilder.DropColumn(
                name: "UserUnitId",
                table: "TrWarehouseFactorArticles");

            migrationBuilder.DropColumn(
                name: "UserUnitId",
                table: "TrSellFactorArticles");

            migrationBuilder.DropColumn(
                name: "UserUnitId",
                table: "TrPreOrderArticles");

            migrationBuilder.DropColumn(
                name: "UserUnitId",
                table: "TrBuyRequestArticles");

            // This is the last of the six columns. After it, the article tables hold only their
            // original UnitId.
            migrationBuilder.DropColumn(
                name: "UserUnitId",
                table: "TrBuyFactorArticles");
        }
    }
}
