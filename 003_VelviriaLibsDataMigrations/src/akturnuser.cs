/*
 * An Entity Framework Core migration that, in Up, moves the AkPatients link to AkCities from the
 * AkCitiesId column onto the CityId column, and gives each AkTurns row a required UserId that
 * references MainUsers. Down reverses both changes. Each method removes constraints before the
 * indexes and columns they depend on, and adds indexes before the keys that use them.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230622151814_ak-turn-user")]
    public partial class akturnuser : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The key is dropped first because the database won't drop its index or column while
            // the constraint still refers to them.
            migrationBuilder.DropForeignKey(
                name: "FK_AkPatients_AkCities_AkCitiesId",
                table: "AkPatients");

            migrationBuilder.DropIndex(
                name: "IX_AkPatients_AkCitiesId",
                table: "AkPatients");

            // Values stored in AkCitiesId are discarded here, and Down recreates the column but
            // not its contents.
            migrationBuilder.DropColumn(
                name: "AkCitiesId",
                table: "AkPatients");

            // Rows already in AkTurns get 0, because the column is non-nullable and needs a value
            // for them.
            migrationBuilder.AddColumn<int>(
                name: "UserId",
                table: "AkTurns",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.CreateIndex(
                name: "IX_AkTurns_UserId",
                table: "AkTurns",
                column: "UserId");

            // This migration indexes CityId but doesn't create it, so the column must already
            // exist on AkPatients.
            migrationBuilder.CreateIndex(
                name: "IX_AkPatients_CityId",
                table: "AkPatients",
                column: "CityId");

            migrationBuilder.AddForeignKey(
                name: "FK_AkPatients_AkCities_CityId",
                table: "AkPatients",
                column: "CityId",
                principalTable: "AkCities",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict blocks deleting a MainUsers row while any AkTurns row still refers to it.
            migrationBuilder.AddForeignKey(
                name: "FK_AkTurns_MainUsers_UserId",
                table: "AkTurns",
                column: "UserId",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Both keys are dropped before their indexes and the UserId column, mirroring the
            // order in Up.
            migrationBuilder.DropForeignKey(
                name: "FK_AkPatients_AkCities_CityId",
                table: "AkPatients");

            migrationBuilder.DropForeignKey(
                name: "FK_AkTurns_MainUsers_UserId",
                table: "AkTurns");

            migrationBuilder.DropIndex(
                name: "IX_AkTurns_UserId",
                table: "AkTurns");

            migrationBuilder.DropIndex(
                name: "IX_AkPatients_CityId",
                table: "AkPatients");

            migrationBuilder.DropColumn(
                name: "UserId",
                table: "AkTurns");

            // The column is nullable, so existing patients get null rather than needing a default
            // city.
            migrationBuilder.AddColumn<int>(
                name: "AkCitiesId",
                table: "AkPatients",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_AkPatients_AkCitiesId",
                table: "AkPatients",
                column: "AkCitiesId");

            migrationBuilder.AddForeignKey(
                name: "FK_AkPatients_AkCities_AkCitiesId",
                table: "AkPatients",
                column: "AkCitiesId",
                principalTable: "AkCities",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
