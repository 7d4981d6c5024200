/*
 * Applies an Entity Framework Core schema migration for SQL Server. It restates the Quantity
 * columns of two article tables and adds a nullable ArgonOffsetId link to AccDocReferences. It
 * then creates the ArgOffsets table with its foreign keys and indexes. The link from
 * AccDocReferences to ArgOffsets is wired last, once the table it points at exists.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
	
	[DbContext(typeof(DatabaseContext))]
	[Migration("20240606124958_arg_offsets")]
	public partial class arg_offsets : Migration
	{
		/// <summary>
		/// Runs the steps top to bottom when the migration is applied, so later steps can rely on
		/// objects made by earlier ones.
		/// </summary>
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// Old and new definitions are both non-null DECIMAL(18,5); the same change is repeated
			// for the buy-side table below.
			migrationBuilder.AlterColumn<decimal>(
				name: "Quantity",
				table: "TrSellFactorArticles",
				type: "DECIMAL(18,5)",
				nullable: false,
				oldClrType: typeof(decimal),
				oldType: "DECIMAL(18,5)");

			migrationBuilder.AlterColumn<decimal>(
				name: "Quantity",
				table: "TrBuyFactorArticles",
				type: "DECIMAL(18,5)",
				nullable: false,
				oldClrType: typeof(decimal),
				oldType: "DECIMAL(18,5)");

			// Nullable, so existing AccDocReferences rows stay valid without a value.
			migrationBuilder.AddColumn<int>(
				name: "ArgonOffsetId",
				table: "AccDocReferences",
				type: "int",
				nullable: true);

			// Id is an identity starting at 1 and stepping by 1. DECIMAL(18,13) leaves 5 integer
			// digits (up to 99999.9999999999999), while PaidAmount's DECIMAL(18,5) allows 13.
			migrationBuilder.CreateTable(
				name: "ArgOffsets",
				columns: table => new
				{
					Id = table.Column<int>(type: "int", nullable: false)
						.Annotation("SqlServer:Identity", "1, 1"),
					CreatDate = table.Column<DateTime>(type: "datetime2", nullable: false),
					LifeCycleId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
					UserId = table.Column<int>(type: "int", nullable: false),
					UpdatedById = table.Column<int>(type: "int", nullable: true),
					SellerIdId = table.Column<int>(type: "int", nullable: true),
					PaidPercent = table.Column<decimal>(type: "DECIMAL(18,13)", nullable: false),
					BuyerId = table.Column<int>(type: "int", nullable: false),
					Qty = table.Column<decimal>(type: "DECIMAL(18,13)", nullable: false),
					Amount = table.Column<decimal>(type: "DECIMAL(18,13)", nullable: false),
					PaidAmount = table.Column<decimal>(type: "DECIMAL(18,5)", nullable: false),
					IsPermanent = table.Column<bool>(type: "bit", nullable: false),
					BalanceDate = table.Column<DateTime>(type: "datetime2", nullable: false),
					LastUpdate = table.Column<DateTime>(type: "datetime2", nullable: true),
					SellerId1 = table.Column<int>(type: "int", nullable: true)
				},
				constraints: table =>
				{
					table.PrimaryKey("PK_ArgOffsets", x => x.Id);
					// Restrict makes deleting a referenced FloatItems or MainUsers row fail.
					// BuyerId is required, while both seller columns are optional.
					table.ForeignKey(
						name: "FK_ArgOffsets_FloatItems_BuyerId",
						column: x => x.BuyerId,
						principalTable: "FloatItems",
						principalColumn: "Id",
						onDelete: ReferentialAction.Restrict);
					table.ForeignKey(
						name: "FK_ArgOffsets_FloatItems_SellerId1",
						column: x => x.SellerId1,
						principalTable: "FloatItems",
						principalColumn: "Id",
						onDelete: ReferentialAction.Restrict);
					table.ForeignKey(
						name: "FK_ArgOffsets_FloatItems_SellerIdId",
						column: x => x.SellerIdId,
						principalTable: "FloatItems",
						principalColumn: "Id",
						onDelete: ReferentialAction.Restrict);
					table.ForeignKey(
						name: "FK_ArgOffsets_MainUsers_UpdatedById",
						column: x => x.UpdatedById,
						principalTable: "MainUsers",
						principalColumn: "Id",
						onDelete: ReferentialAction.Restrict);
				});

			// The filter keeps NULLs out of the index. Many references may have no offset, but
			// each non-null ArgonOffsetId can appear on only one AccDocReferences row.
			migrationBuilder.CreateIndex(
				name: "IX_AccDocReferences_ArgonOffsetId",
				table: "AccDocReferences",
				column: "ArgonOffsetId",
				unique: true,
				filter: "[ArgonOffsetId] IS NOT NULL");

			// Each foreign key column gets its own non-unique index.
			migrationBuilder.CreateIndex(
				name: "IX_ArgOffsets_BuyerId",
				table: "ArgOffsets",
				column: "BuyerId");

			migrationBuilder.CreateIndex(
				name: "IX_ArgOffsets_SellerId1",
				table: "ArgOffsets",
				column: "SellerId1");

			migrationBuilder.CreateIndex(
				name: "IX_ArgOffsets_SellerIdId",
				table: "ArgOffsets",
				column: "SellerIdId");

			migrationBuilder.CreateIndex(
				name: "IX_ArgOffsets_UpdatedById",
				table: "ArgOffsets",
				column: "UpdatedById");

			// This must come after CreateTable, because the principal table ArgOffsets has to
			// exist first.
			migrationBuilder.AddForeignKey(
				name: "FK_AccDocReferences_ArgOffsets_ArgonOffsetId",
				table: "AccDocReferences",
				column: "ArgonOffsetId",
				principalTable: "ArgOffsets",
				principalColumn: "Id");
		}
	}
}
