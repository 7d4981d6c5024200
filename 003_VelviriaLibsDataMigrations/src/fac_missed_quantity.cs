/*
 * An Entity Framework Core migration for DatabaseContext that changes the products_problem_shops
 * table. Up adds a required integer quantity column and an optional text comment column, and gives
 * the order column an empty-string default. Down drops both columns and removes that default.
 */
namespace Velviria.Libs.Data.Migrations;

using Velviria;
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

/// <inheritdoc />
[DbContext(typeof(DatabaseContext))]
[Migration("20240121142920_fac_missed_quantity")]
public partial class fac_missed_quantity : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The column is non-nullable, so the default of 0 is what gets written into existing rows.
        migrationBuilder.AddColumn<int>(
            name: "quantity",
            table: "products_problem_shops",
            type: "int",
            nullable: false,
            defaultValue: 0,
            comment: "Количество утерянных изделий");

        // Being nullable, existing rows simply receive NULL.
        migrationBuilder.AddColumn<string>(
            name: "comment",
            table: "products_problem_shops",
            type: "text",
            nullable: true,
            comment: "Комментарий");

        // Type, length and nullability stay the same; only the empty-string default is added.
        migrationBuilder.AlterColumn<string>(
            name: "order",
            table: "products_problem_shops",
            type: "varchar(255)",
            maxLength: 255,
            nullable: false,
            defaultValue: "",
            comment: "Заказ",
            oldClrType: typeof(string),
            oldType: "varchar(255)",
            oldMaxLength: 255,
            oldComment: "Заказ");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping discards any stored quantities, so rolling back loses data.
        migrationBuilder.DropColumn(
            name: "quantity",
            table: "products_problem_shops");

        migrationBuilder.DropColumn(
            name: "comment",
            table: "products_problem_shops");

        // This mirrors the Up alteration with old and new values swapped, which removes the
        // default.
        migrationBuilder.AlterColumn<string>(
            name: "order",
            table: "products_problem_shops",
            type: "varchar(255)",
            maxLength: 255,
            nullable: false,
            comment: "Заказ",
            oldClrType: typeof(string),
            oldType: "varchar(255)",
            oldMaxLength: 255,
            oldComment: "Заказ",
            oldDefaultValue: "");
    }
}
