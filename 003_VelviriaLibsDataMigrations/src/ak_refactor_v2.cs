/*
 * Evolves the SQL Server schema for the patient and turn tables, with Up applying the changes and
 * Down reversing them in roughly mirror order. Up drops a relation table and a translator column,
 * renames two translator columns, adds a call time to turns and a flag to patients, and switches
 * the attachment-to-patient foreign key from Restrict to Cascade. Down puts the Restrict key back.
 * Down recreates the dropped structures empty, so rows removed by Up are not recovered.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20230729095634_ak_refactor_v2")]
    public partial class ak_refactor_v2 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The key is dropped here and re-added as the last step because a foreign key's delete
            // behavior cannot be changed in place.
            migrationBuilder.DropForeignKey(
                name: "FK_AkPatientAttachments_AkPatients_PatientId",
                table: "AkPatientAttachments");

            // All relation rows are discarded with the table.
            migrationBuilder.DropTable(
                name: "AkPatientRelations");

            migrationBuilder.DropColumn(
                name: "TranslatorDesc",
                table: "AkPatients");

            // A rename keeps the stored values, so LastName starts out holding whatever
            // TranslatorName held, and Desc likewise holds the former TranslatorMobile values.
            migrationBuilder.RenameColumn(
                name: "TranslatorName",
                table: "AkPatients",
                newName: "LastName");

            migrationBuilder.RenameColumn(
                name: "TranslatorMobile",
                table: "AkPatients",
                newName: "Desc");

            // Nullable, so existing turns get NULL and need no default.
            migrationBuilder.AddColumn<DateTime>(
                name: "CallTime",
                table: "AkTurns",
                type: "datetime2",
                nullable: true);

            // Non-nullable columns need a default to fill existing rows, so every current patient
            // gets false.
            migrationBuilder.AddColumn<bool>(
                name: "IsIrani",
                table: "AkPatients",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // With Cascade, deleting a patient also deletes its attachment rows.
            migrationBuilder.AddForeignKey(
                name: "FK_AkPatientAttachments_AkPatients_PatientId",
                table: "AkPatientAttachments",
                column: "PatientId",
                principalTable: "AkPatients",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Removed before the columns change and re-added last with Restrict, undoing the
            // Cascade set by Up.
            migrationBuilder.DropForeignKey(
                name: "FK_AkPatientAttachments_AkPatients_PatientId",
                table: "AkPatientAttachments");

            // Any call times recorded since Up are lost.
            migrationBuilder.DropColumn(
                name: "CallTime",
                table: "AkTurns");

            migrationBuilder.DropColumn(
                name: "IsIrani",
                table: "AkPatients");

            migrationBuilder.RenameColumn(
                name: "LastName",
                table: "AkPatients",
                newName: "TranslatorName");

            migrationBuilder.RenameColumn(
                name: "Desc",
                table: "AkPatients",
                newName: "TranslatorMobile");

            // Comes back nullable and empty, since the values dropped by Up are gone.
            migrationBuilder.AddColumn<string>(
                name: "TranslatorDesc",
                table: "AkPatients",
                type: "nvarchar(max)",
                nullable: true);

            // The table is recreated without data, and its identity starts at 1 with step 1 again.
            migrationBuilder.CreateTable(
                name: "AkPatientRelations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    RelationType = table.Column<int>(type: "int", nullable: false),
                    BirthDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    IsMale = table.Column<bool>(type: "bit", nullable: false),
                    FirstName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LastName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PatientId = table.Column<int>(type: "int", nullable: false),
                    RegisterDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AkPatientRelations", x => x.Id);
                    // Relation rows follow their patient on delete through this Cascade key.
                    table.ForeignKey(
                        name: "FK_AkPatientRelations_AkPatients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "AkPatients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexes the foreign key column for lookups by patient.
            migrationBuilder.CreateIndex(
                name: "IX_AkPatientRelations_PatientId",
                table: "AkPatientRelations",
                column: "PatientId");

            // Restrict makes deleting a patient fail while any attachment still references it.
            migrationBuilder.AddForeignKey(
                name: "FK_AkPatientAttachments_AkPatients_PatientId",
                table: "AkPatientAttachments",
                column: "PatientId",
                principalTable: "AkPatients",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
