/*
 * EF Core migration that widens the non-nullable Permissions column on AkPersonels from int to
 * bigint, and narrows it back on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20241005085915_ak_permissions_update")]
    public partial class ak_permissions_update : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every existing int value fits in bigint, so widening keeps all stored permissions
            // unchanged.
            migrationBuilder.AlterColumn<long>(
                name: "Permissions",
                table: "AkPersonels",
                type: "bigint",
                nullable: false,
                oldClrType: typeof(int),
                oldType: "int");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rows holding values beyond int range, such as 1L << 40, cannot be converted back to
            // int.
            migrationBuilder.AlterColumn<int>(
                name: "Permissions",
                table: "AkPersonels",
                type: "int",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "bigint");
        }
    }
}
