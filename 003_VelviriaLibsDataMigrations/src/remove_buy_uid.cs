/*
 * Entity Framework Core migration that drops the unique index on TrBuyFactors.UId and recreates it
 * on rollback.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230403135055_remove_buy_uid")]
    public partial class remove_buy_uid : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only the index goes; the UId column and its data stay.
            migrationBuilder.DropIndex("IX_TrBuyFactors_UId", "TrBuyFactors");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rollback fails if duplicate UId values were stored after Up ran, because the index
            // is recreated as unique.
            migrationBuilder.CreateIndex("IX_TrBuyFactors_UId", "TrBuyFactors", "UId", unique: true);
        }
    }
}
