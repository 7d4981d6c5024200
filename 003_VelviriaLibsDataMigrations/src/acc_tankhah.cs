/*
 * Schema migration that links user cashier settings to an account through a new optional column,
 * and adds an AccTankhah table whose rows each reference an account. Up creates the column and
 * table, then their indexes, then the settings foreign key. Down undoes these in an order that
 * removes the constraint before the index and column it relies on.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220611103551_acc_tankhah")]
    public partial class acc_tankhah : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing settings rows need no value when the column is added.
            migrationBuilder.AddColumn<int>(
                name: "TankhahCashAccountId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            // Identity "1, 1" numbers Id from 1 in steps of 1; AccDetailId gets no foreign key
            // here.
            migrationBuilder.CreateTable(
                name: "AccTankhah",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AccountId = table.Column<int>(type: "int", nullable: false),
                    Title = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AccDetailId = table.Column<int>(type: "int", nullable: false),
                    IsDeleted = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AccTankhah", x => x.Id);
                    // Restrict refuses to delete an AccAccounts row while any AccTankhah row
                    // points to it.
                    table.ForeignKey(
                        name: "FK_AccTankhah_AccAccounts_AccountId",
                        column: x => x.AccountId,
                        principalTable: "AccAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_TankhahCashAccountId",
                table: "TrUserCashierSettings",
                column: "TankhahCashAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_AccTankhah_AccountId",
                table: "AccTankhah",
                column: "AccountId");

            // Added after its column and index exist; no onDelete is passed, so the library
            // default applies.
            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_TankhahCashAccountId",
                table: "TrUserCashierSettings",
                column: "TankhahCashAccountId",
                principalTable: "AccAccounts",
                principalColumn: "Id");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped first, since the index and column below cannot be removed while this
            // constraint uses them.
            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_AccAccounts_TankhahCashAccountId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropTable(
                name: "AccTankhah");

            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_TankhahCashAccountId",
                table: "TrUserCashierSettings");

            // Dropped last, once its index and foreign key are gone; stored values are lost.
            migrationBuilder.DropColumn(
                name: "TankhahCashAccountId",
                table: "TrUserCashierSettings");
        }
    }
}
