/*
 * An EF Core migration whose Up gives ElServiceArticles an optional, indexed SellFactorId column
 * that references TrSellFactors.Id, and whose Down removes the key, index and column in reverse
 * order.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
	[DbContext(typeof(DatabaseContext))]
	[Migration("20240909135356_el_service_sell_factor")]
	public partial class el_service_sell_factor : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// Nullable, so existing ElServiceArticles rows can stay without a sell factor.
			migrationBuilder.AddColumn<int>(
				name: "SellFactorId",
				table: "ElServiceArticles",
				type: "int",
				nullable: true);

			migrationBuilder.CreateIndex(
				name: "IX_ElServiceArticles_SellFactorId",
				table: "ElServiceArticles",
				column: "SellFactorId");

			// Restrict blocks deleting a TrSellFactors row while any article still points at it.
			migrationBuilder.AddForeignKey(
				name: "FK_ElServiceArticles_TrSellFactors_SellFactorId",
				table: "ElServiceArticles",
				column: "SellFactorId",
				principalTable: "TrSellFactors",
				principalColumn: "Id",
				onDelete: ReferentialAction.Restrict);
		}

		protected override void Down(MigrationBuilder migrationBuilder)
		{
			// The foreign key depends on the column, so it is dropped first, then the index, then
			// the column itself.
			migrationBuilder.DropForeignKey(
				name: "FK_ElServiceArticles_TrSellFactors_SellFactorId",
				table: "ElServiceArticles");

			migrationBuilder.DropIndex(
				name: "IX_ElServiceArticles_SellFactorId",
				table: "ElServiceArticles");

			migrationBuilder.DropColumn(
				name: "SellFactorId",
				table: "ElServiceArticles");
		}
	}
}
