/*
 * Extends the AkHolidays table so a holiday can be linked to a clinic, a doctor or neither, and
 * can carry an integer type. Up adds the three columns, then indexes the two link columns, then
 * adds foreign keys to AkClinics and AkDoctors. Down undoes these steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230622162851_ak_holiday_type")]
    public partial class ak_holiday_type : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in the table get NULL and pass the foreign key added below
            // without needing a matching clinic.
            migrationBuilder.AddColumn<int>(
                name: "ClinicId",
                table: "AkHolidays",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "DoctorId",
                table: "AkHolidays",
                type: "int",
                nullable: true);

            // Not nullable, so existing rows need a value, and each one gets 0 when the column is
            // added.
            migrationBuilder.AddColumn<int>(
                name: "HolidayType",
                table: "AkHolidays",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Indexes on the link columns speed up finding holidays by clinic or doctor and
            // checking the foreign keys.
            migrationBuilder.CreateIndex(
                name: "IX_AkHolidays_ClinicId",
                table: "AkHolidays",
                column: "ClinicId");

            migrationBuilder.CreateIndex(
                name: "IX_AkHolidays_DoctorId",
                table: "AkHolidays",
                column: "DoctorId");

            // Restrict makes deleting a clinic fail while any holiday still references it, instead
            // of cascading the delete or setting the link to null.
            migrationBuilder.AddForeignKey(
                name: "FK_AkHolidays_AkClinics_ClinicId",
                table: "AkHolidays",
                column: "ClinicId",
                principalTable: "AkClinics",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AkHolidays_AkDoctors_DoctorId",
                table: "AkHolidays",
                column: "DoctorId",
                principalTable: "AkDoctors",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Foreign keys are dropped first because their columns cannot be removed while the
            // constraints still reference them.
            migrationBuilder.DropForeignKey(
                name: "FK_AkHolidays_AkClinics_ClinicId",
                table: "AkHolidays");

            migrationBuilder.DropForeignKey(
                name: "FK_AkHolidays_AkDoctors_DoctorId",
                table: "AkHolidays");

            migrationBuilder.DropIndex(
                name: "IX_AkHolidays_ClinicId",
                table: "AkHolidays");

            migrationBuilder.DropIndex(
                name: "IX_AkHolidays_DoctorId",
                table: "AkHolidays");

            migrationBuilder.DropColumn(
                name: "ClinicId",
                table: "AkHolidays");

            migrationBuilder.DropColumn(
                name: "DoctorId",
                table: "AkHolidays");

            // Every stored type value is lost here, and running Up again gives every row 0.
            migrationBuilder.DropColumn(
                name: "HolidayType",
                table: "AkHolidays");
        }
    }
}
