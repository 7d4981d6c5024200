/*
 * An EF Core migration that, when applied, removes the FloatPersonsId links from TrBuyFactors and
 * TrUserCashierSettings, adds a non-nullable IsSuperAdmin flag to MainUsers, and creates a
 * FloatPersonRelations table whose rows each point at one FloatPersons row. Down undoes these
 * steps in reverse order, bringing back the two link columns with their indexes and foreign keys.
 * In both directions, constraints are removed before the indexes and columns they depend on, and
 * are added back only after those exist.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220413132432_personRelations")]
    public partial class personRelations : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The foreign keys go first because SQL Server will not drop a column that a
            // constraint still references.
            migrationBuilder.DropForeignKey(
                name: "FK_TrBuyFactors_FloatPersons_FloatPersonsId",
                table: "TrBuyFactors");

            migrationBuilder.DropForeignKey(
                name: "FK_TrUserCashierSettings_FloatPersons_FloatPersonsId",
                table: "TrUserCashierSettings");

            // Indexes on FloatPersonsId are dropped before the column for the same reason, and
            // dropping the columns discards any links they stored.
            migrationBuilder.DropIndex(
                name: "IX_TrUserCashierSettings_FloatPersonsId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropIndex(
                name: "IX_TrBuyFactors_FloatPersonsId",
                table: "TrBuyFactors");

            migrationBuilder.DropColumn(
                name: "FloatPersonsId",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "FloatPersonsId",
                table: "TrBuyFactors");

            // The false default lets a non-nullable column be added to a table that already has
            // rows, so every existing user starts out as not a super admin.
            migrationBuilder.AddColumn<bool>(
                name: "IsSuperAdmin",
                table: "MainUsers",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Id is an identity column seeded at 1 with a step of 1. ParentId is a plain int with
            // no foreign key, so the database does not check what it points to.
            migrationBuilder.CreateTable(
                name: "FloatPersonRelations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ParentId = table.Column<int>(type: "int", nullable: false),
                    Code = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PersonId = table.Column<int>(type: "int", nullable: false),
                    IsAdmin = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FloatPersonRelations", x => x.Id);
                    // Because of the cascade, deleting a FloatPersons row also deletes every
                    // relation row whose PersonId matches it.
                    table.ForeignKey(
                        name: "FK_FloatPersonRelations_FloatPersons_PersonId",
                        column: x => x.PersonId,
                        principalTable: "FloatPersons",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This index serves lookups by PersonId and the row searches that the cascade delete
            // makes.
            migrationBuilder.CreateIndex(
                name: "IX_FloatPersonRelations_PersonId",
                table: "FloatPersonRelations",
                column: "PersonId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its foreign key and index, so those need no separate
            // steps.
            migrationBuilder.DropTable(
                name: "FloatPersonRelations");

            migrationBuilder.DropColumn(
                name: "IsSuperAdmin",
                table: "MainUsers");

            // The columns come back nullable, which lets existing rows take them without a
            // default. After a rollback they hold null, because the values dropped by Up are not
            // restored.
            migrationBuilder.AddColumn<int>(
                name: "FloatPersonsId",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "FloatPersonsId",
                table: "TrBuyFactors",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_FloatPersonsId",
                table: "TrUserCashierSettings",
                column: "FloatPersonsId");

            migrationBuilder.CreateIndex(
                name: "IX_TrBuyFactors_FloatPersonsId",
                table: "TrBuyFactors",
                column: "FloatPersonsId");

            // With Restrict, a FloatPersons row still referenced by a buy factor cannot be
            // deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyFactors_FloatPersons_FloatPersonsId",
                table: "TrBuyFactors",
                column: "FloatPersonsId",
                principalTable: "FloatPersons",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // No onDelete is given here, so this key falls back to AddForeignKey's default of
            // NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_FloatPersons_FloatPersonsId",
                table: "TrUserCashierSettings",
                column: "FloatPersonsId",
                principalTable: "FloatPersons",
                principalColumn: "Id");
        }
    }
}
