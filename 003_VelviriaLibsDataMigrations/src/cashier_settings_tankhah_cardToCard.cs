/*
 * Schema migration that gives each cashier-settings row an optional link to an account: Up adds a
 * nullable integer column, indexes it and ties it to AccAccounts.Id by a foreign key. Down undoes
 * these steps in reverse order.
 */
#nullable disable
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Velviria.Libs.Data.Migrations
{
	[DbContext(typeof(DatabaseContext))]
	[Migration("20220728135736_cashier_settings_tankhah_cardToCard")]
	public partial class cashier_settings_tankhah_cardToCard : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// Nullable, so existing rows keep null and need no account.
			migrationBuilder.AddColumn<int>(
				name: "TankhahCardAccountId",
				table: "TrUserCashierSettings",
				type: "int",
				nullable: true);

			migrationBuilder.CreateIndex(
				name: "IX_TrUserCashierSettings_TankhahCardAccountId",
				table: "TrUserCashierSettings",
				column: "TankhahCardAccountId");

			// No onDelete argument is passed, so the builder's default referential action applies.
			migrationBuilder.AddForeignKey(
				name: "FK_TrUserCashierSettings_AccAccounts_TankhahCardAccountId",
				table: "TrUserCashierSettings",
				column: "TankhahCardAccountId",
				principalTable: "AccAccounts",
				principalColumn: "Id");
		}

		protected override void Down(MigrationBuilder migrationBuilder)
		{
			// The constraint goes first, since the index and column cannot be removed while it
			// still depends on them.
			migrationBuilder.DropForeignKey(
				name: "FK_TrUserCashierSettings_AccAccounts_TankhahCardAccountId",
				table: "TrUserCashierSettings");

			migrationBuilder.DropIndex(
				name: "IX_TrUserCashierSettings_TankhahCardAccountId",
				table: "TrUserCashierSettings");

			migrationBuilder.DropColumn(
				name: "TankhahCardAccountId",
				table: "TrUserCashierSettings");
		}
	}
}
