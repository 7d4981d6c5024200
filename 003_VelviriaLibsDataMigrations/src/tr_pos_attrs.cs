/*
 * Adds device identity, network address and port columns to the TrPosDevices table, plus an
 * optional link to an AccAccounts row. Up creates the columns first, then indexes and constrains
 * ReceiveAccountId. Down undoes this in reverse: it removes the foreign key and index before
 * dropping the columns they depend on.
 */
namespace Velviria.Libs.Data.Migrations
{

    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;

    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240918090836_tr_pos_attrs")]
    public partial class tr_pos_attrs : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "DeviceId",
                table: "TrPosDevices",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeviceSerial",
                table: "TrPosDevices",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "IpAddress",
                table: "TrPosDevices",
                type: "nvarchar(max)",
                nullable: true);

            // The column is not nullable, so the default of 0 fills it in on rows that already
            // exist when the migration runs.
            migrationBuilder.AddColumn<int>(
                name: "PortNumber",
                table: "TrPosDevices",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Nullable, so existing devices and new ones need no receiving account.
            migrationBuilder.AddColumn<int>(
                name: "ReceiveAccountId",
                table: "TrPosDevices",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_TrPosDevices_ReceiveAccountId",
                table: "TrPosDevices",
                column: "ReceiveAccountId");

            // Restrict makes deleting an AccAccounts row fail while any device still references
            // it, rather than cascading or clearing the reference.
            migrationBuilder.AddForeignKey(
                name: "FK_TrPosDevices_AccAccounts_ReceiveAccountId",
                table: "TrPosDevices",
                column: "ReceiveAccountId",
                principalTable: "AccAccounts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint goes first because ReceiveAccountId cannot be dropped while the key
            // or its index still uses it.
            migrationBuilder.DropForeignKey(
                name: "FK_TrPosDevices_AccAccounts_ReceiveAccountId",
                table: "TrPosDevices");

            migrationBuilder.DropIndex(
                name: "IX_TrPosDevices_ReceiveAccountId",
                table: "TrPosDevices");

            migrationBuilder.DropColumn(
                name: "DeviceId",
                table: "TrPosDevices");

            migrationBuilder.DropColumn(
                name: "DeviceSerial",
                table: "TrPosDevices");

            migrationBuilder.DropColumn(
                name: "IpAddress",
                table: "TrPosDevices");

            migrationBuilder.DropColumn(
                name: "PortNumber",
                table: "TrPosDevices");

            // This is safe to drop last, since the foreign key and index above no longer reference
            // it.
            migrationBuilder.DropColumn(
                name: "ReceiveAccountId",
                table: "TrPosDevices");
        }
    }

}
