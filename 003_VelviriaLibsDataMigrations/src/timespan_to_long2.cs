/*
 * Replaces six hour columns on the SalPaySlips table with six bigint columns whose names end in
 * Ticks, and Down restores the earlier shape. Up drops the old columns and then adds the new ones.
 * No statement copies values between them, so rows that exist at migration time get 0 in each new
 * column. Down works the same way in reverse: existing rows get a zero TimeSpan in each restored
 * column, whatever their bigint values were.
 */
namespace Velviria.Libs.Data.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContextAttribute(typeof(DatabaseContext))]
    [Microsoft.EntityFrameworkCore.Migrations.MigrationAttribute("20240427161742_timespan_to_long2")]
    public partial class timespan_to_long2 : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <summary>
        /// Drops all six old columns before adding any new one. Each new column is non-nullable, so
        /// it needs a default to fill rows that already exist, and 0L serves that purpose.
        /// </summary>
        protected override void Up(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Dropping a column deletes its stored values. After this point, nothing in the
            // migration can read the old hour data.
            migrationBuilder.DropColumn(
                name: "ExtraHours",
                table: "SalPaySlips");

            migrationBuilder.DropColumn(
                name: "MissionHours",
                table: "SalPaySlips");

            migrationBuilder.DropColumn(
                name: "NightHours",
                table: "SalPaySlips");

            migrationBuilder.DropColumn(
                name: "NobatHours",
                table: "SalPaySlips");

            migrationBuilder.DropColumn(
                name: "ShortageHours",
                table: "SalPaySlips");

            migrationBuilder.DropColumn(
                name: "VacationHours",
                table: "SalPaySlips");

            // Each AddColumn pairs the CLR type long with the store type bigint. Because the
            // column is non-null with a default of 0L, any row present before the migration reads
            // 0 here. For example, a row that had a non-zero value in ExtraHours before Up ends
            // with ExtraHoursTicks = 0.
            migrationBuilder.AddColumn<long>(
                name: "ExtraHoursTicks",
                table: "SalPaySlips",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<long>(
                name: "MissionHoursTicks",
                table: "SalPaySlips",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<long>(
                name: "NightHoursTicks",
                table: "SalPaySlips",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<long>(
                name: "NobatHoursTicks",
                table: "SalPaySlips",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<long>(
                name: "ShortageHoursTicks",
                table: "SalPaySlips",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<long>(
                name: "VacationHoursTicks",
                table: "SalPaySlips",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);
        }

        /// <summary>
        /// Mirrors Up in reverse order of effect: it removes the six bigint columns and then adds
        /// back the six time columns. Running Up and then Down leaves the original columns in
        /// place, but they hold zero rather than their earlier values.
        /// </summary>
        protected override void Down(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // The bigint values are discarded here, before the time columns exist. Down therefore
            // cannot convert them back into the restored columns.
            migrationBuilder.DropColumn(
                name: "ExtraHoursTicks",
                table: "SalPaySlips");

            migrationBuilder.DropColumn(
                name: "MissionHoursTicks",
                table: "SalPaySlips");

            migrationBuilder.DropColumn(
                name: "NightHoursTicks",
                table: "SalPaySlips");

            migrationBuilder.DropColumn(
                name: "NobatHoursTicks",
                table: "SalPaySlips");

            migrationBuilder.DropColumn(
                name: "ShortageHoursTicks",
                table: "SalPaySlips");

            migrationBuilder.DropColumn(
                name: "VacationHoursTicks",
                table: "SalPaySlips");

            // new TimeSpan(0, 0, 0, 0, 0) sets days, hours, minutes, seconds and milliseconds all
            // to zero, which equals TimeSpan.Zero. This value fills the non-null time column for
            // every existing row.
            migrationBuilder.AddColumn<System.TimeSpan>(
                name: "ExtraHours",
                table: "SalPaySlips",
                type: "time",
                nullable: false,
                defaultValue: new System.TimeSpan(0, 0, 0, 0, 0));

            migrationBuilder.AddColumn<System.TimeSpan>(
                name: "MissionHours",
                table: "SalPaySlips",
                type: "time",
                nullable: false,
                defaultValue: new System.TimeSpan(0, 0, 0, 0, 0));

            migrationBuilder.AddColumn<System.TimeSpan>(
                name: "NightHours",
                table: "SalPaySlips",
                type: "time",
                nullable: false,
                defaultValue: new System.TimeSpan(0, 0, 0, 0, 0));

            migrationBuilder.AddColumn<System.TimeSpan>(
                name: "NobatHours",
                table: "SalPaySlips",
                type: "time",
                nullable: false,
                defaultValue: new System.TimeSpan(0, 0, 0, 0, 0));

            migrationBuilder.AddColumn<System.TimeSpan>(
                name: "ShortageHours",
                table: "SalPaySlips",
                type: "time",
                nullable: false,
                defaultValue: new System.TimeSpan(0, 0, 0, 0, 0));

            migrationBuilder.AddColumn<System.TimeSpan>(
                name: "VacationHours",
                table: "SalPaySlips",
                type: "time",
                nullable: false,
                defaultValue: new System.TimeSpan(0, 0, 0, 0, 0));
        }
    }
}
