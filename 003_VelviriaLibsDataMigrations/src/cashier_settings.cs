/*
 * Extends two existing tables with an Entity Framework Core migration: it gives
 * TrUserCashierSettings eight nullable account-id columns and TrCashierDailyReports three money
 * columns plus a DocId column. Up works in dependency order: it adds the columns, then indexes
 * them, then adds foreign keys onto them. Each new id column is tied to the Id column of
 * AccAccounts or AccDocs. Down undoes the same objects in reverse order: foreign keys first, then
 * indexes, then columns, so no object is removed while another still depends on it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220903112643_cashier_settings")]
    public partial class cashier_settings : Migration
    {
        /// <summary>
        /// Applies the schema change in three passes: all twelve AddColumn calls, then nine
        /// CreateIndex calls, then nine AddForeignKey calls. Indexes and constraints name columns
        /// that must already exist, so moving any CreateIndex or AddForeignKey above its AddColumn
        /// would make the generated script fail.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each of the eight account columns is nullable and has no default. Existing
            // TrUserCashierSettings rows therefore receive NULL, and adding the column to a
            // populated table needs no backfill. A NULL also passes the foreign key added later,
            // because a NULL column value is not checked against AccAccounts.
            migrationBuilder.AddColumn<int>(
                name: "CardToCardSellAccountId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "CashSellAccountId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "DigiJetAccountId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "FirstPosAccountId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "SecondPosAccountId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "SnappAccountId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "ThirdPosAccountId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "VitrinAccountId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            // CashDailyReduce is non-nullable, so existing report rows need a value when the
            // column is added; defaultValue 0m supplies that value. DECIMAL(18,2) allows 18 digits
            // in all, 2 of them after the point. That leaves 16 digits for the whole part, so the
            // largest value is 9999999999999999.99.
            migrationBuilder.AddColumn<decimal>(
                name: "CashDailyReduce",
                table: "TrCashierDailyReports",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);

            // DocId is nullable, unlike the three decimal columns. Existing reports keep NULL,
            // which means they point at no AccDocs row, and the Restrict foreign key below only
            // checks rows whose DocId is set.
            migrationBuilder.AddColumn<int>(
                name: "DocId",
                table: "TrCashierDailyReports",
                type: "int",
                nullable: true);

            // PreCashAmount has the same type and default as CashDailyReduce. Every report row
            // that existed before this migration reads 0 here until it is updated.
            migrationBuilder.AddColumn<decimal>(
                name: "PreCashAmount",
                table: "TrCashierDailyReports",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                name: "RemainCashAmount",
                table: "TrCashierDailyReports",
                type: "DECIMAL(18,2)",
                nullable: false,
                defaultValue: 0m);

            // There is one non-unique index for each new foreign-key column, eight on
            // TrUserCashierSettings and one on TrCashierDailyReports. Because the indexes are not
            // unique, several settings rows can point at the same account, and a lookup of rows by
            // account id can use the index.
            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_CardToCardSellAccountId",
                table: "TrUserCashierSettings",
                column: "CardToCardSellAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_CashSellAccountId",
                table: "TrUserCashierSettings",
                column: "CashSellAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_DigiJetAccountId",
                table: "TrUserCashierSettings",
                column: "DigiJetAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_FirstPosAccountId",
                table: "TrUserCashierSettings",
                column: "FirstPosAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_SecondPosAccountId",
                table: "TrUserCashierSettings",
                column: "SecondPosAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_SnappAccountId",
                table: "TrUserCashierSettings",
                column: "SnappAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_ThirdPosAccountId",
                table: "TrUserCashierSettings",
                column: "ThirdPosAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_VitrinAccountId",
                table: "TrUserCashierSettings",
                column: "VitrinAccountId");

            // This index covers TrCashierDailyReports.DocId, the column the Restrict constraint
            // below joins to AccDocs.Id. Down drops it only after dropping that constraint.
            migrationBuilder.CreateIndex(
                name: "IX_TrCashierDailyReports_DocId",
                table: "TrCashierDailyReports",
                column: "DocId");

            // This is the only constraint here with an explicit onDelete. With
            // ReferentialAction.Restrict, deleting an AccDocs row is rejected while any
            // TrCashierDailyReports row still holds its Id in DocId.
            migrationBuilder.AddForeignKey(
                name: "FK_TrCashierDailyReports_AccDocs_DocId",
                table: "TrCashierDailyReports",
                column: "DocId",
                principalTable: "AccDocs",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // None of the eight AccAccounts constraints passes onDelete, so the builder's default
            // of ReferentialAction.NoAction applies. Deleting an account that a settings column
            // still references neither cascades nor sets the column to NULL. Inserting or updating
            // an account column to an Id that does not exist in AccAccounts is rejected.
            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_CardToCardSellAccountId",
                table: "TrUserCashierSettings",
                column: "CardToCardSellAccountId",
                principalTable: "AccAccounts",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_CashSellAccountId",
                table: "TrUserCashierSettings",
                column: "CashSellAccountId",
                principalTable: "AccAccounts",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_DigiJetAccountId",
                table: "TrUserCashierSettings",
                column: "DigiJetAccountId",
                principalTable: "AccAccounts",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_FirstPosAccountId",
                table: "TrUserCashierSettings",
                column: "FirstPosAccountId",
                principalTable: "AccAccounts",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_SecondPosAccountId",
                table: "TrUserCashierSettings",
                column: "SecondPosAccountId",
                principalTable: "AccAccounts",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_SnappAccountId",
                table: "TrUserCashierSettings",
                column: "SnappAccountId",
                principalTable: "AccAccounts",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_ThirdPosAccountId",
                table: "TrUserCashierSettings",
                column: "ThirdPosAccountId",
                principalTable: "AccAccounts",
                principalColumn: "Id");

            // This is the last of the eight AccAccounts constraints. It has the same shape as the
            // others, and each one matches one of the eight columns added above by name.
            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_VitrinAccountId",
                table: "TrUserCashierSettings",
                column: "VitrinAccountId",
                principalTable: "AccAccounts",
                principalColumn: "Id");
        }

        /// <summary>
        /// Reverses Up. It removes only the twelve columns, nine indexes and nine constraints that
        /// Up created, and leaves the rest of both tables as they were. Running it discards every
        /// value stored in the removed columns.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraints are dropped first because each one depends on a column, and on some
            // providers also on the index over it. Dropping those columns or indexes while a
            // constraint still refers to them would fail. The AccDocs constraint on
            // TrCashierDailyReports is handled here together with the eight AccAccounts ones.
            migrationBuilder.DropForeignKey(
                name: "FK_TrCashierDailyReports_AccDocs_DocId",
                table: "TrCashierDailyReports");

            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_CardToCardSellAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_CashSellAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_DigiJetAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_FirstPosAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_SecondPosAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_SnappAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_ThirdPosAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_VitrinAccountId",
                table: "TrUserCashierSettings");

            // The indexes are dropped only after every constraint is gone and before the columns
            // they cover are removed. This follows the reverse of Up, where the indexes were
            // created after the columns and before the constraints.
            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_CardToCardSellAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_CashSellAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_DigiJetAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_FirstPosAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_SecondPosAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_SnappAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_ThirdPosAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_VitrinAccountId",
                table: "TrUserCashierSettings");

            // This drops the DocId index on TrCashierDailyReports. The DocId column it covers is
            // removed only after this.
            migrationBuilder.DropIndex(
                name: "IX_TrCashierDailyReports_DocId",
                table: "TrCashierDailyReports");

            // The columns are dropped last, once no index or constraint refers to them. If Up is
            // applied again afterwards, the account columns come back as NULL and the decimal
            // columns come back as 0. Values that existed before the rollback are not restored.
            migrationBuilder.DropColumn(
                name: "CardToCardSellAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "CashSellAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "DigiJetAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "FirstPosAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "SecondPosAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "SnappAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "ThirdPosAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "VitrinAccountId",
                table: "TrUserCashierSettings");

            // The three decimal columns and DocId are removed from TrCashierDailyReports. The
            // report rows themselves stay in place and lose only these four fields.
            migrationBuilder.DropColumn(
                name: "CashDailyReduce",
                table: "TrCashierDailyReports");

            migrationBuilder.DropColumn(
                name: "DocId",
                table: "TrCashierDailyReports");

            migrationBuilder.DropColumn(
                name: "PreCashAmount",
                table: "TrCashierDailyReports");

            migrationBuilder.DropColumn(
                name: "RemainCashAmount",
                table: "TrCashierDailyReports");
        }
    }
}
