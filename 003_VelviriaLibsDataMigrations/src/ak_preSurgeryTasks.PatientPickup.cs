/*
 * Moves the optional link between pickups and tasks from the task side to the pickup side, so that
 * a PatientPickup row points at a PreSurgeryTask instead of a Task row pointing at a
 * PatientPickup. Up also adds two nullable timestamp columns, and Down removes them and restores
 * the old link. Values in the dropped link column are not copied into the new one in either
 * direction.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class ak_preSurgeryTasks : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The foreign key and then its index are dropped before the column, because SQL Server
            // refuses to drop a column that a constraint or index still references.
            migrationBuilder.DropForeignKey(
                name: "FK_Task_PatientPickup_PatientPickupId",
                table: "Task");

            migrationBuilder.DropIndex(
                name: "IX_Task_PatientPickupId",
                table: "Task");

            migrationBuilder.DropColumn(
                name: "PatientPickupId",
                table: "Task");

            // Both new columns are nullable, so existing rows stay valid and receive null without
            // a default value.
            migrationBuilder.AddColumn<DateTime>(
                name: "EstimatedStartTime",
                table: "PreSurgeryTask",
                type: "datetime2",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "PreSurgeryTaskId",
                table: "PatientPickup",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ReadyByUTC",
                table: "PatientPickup",
                type: "datetime2",
                nullable: true);

            // The index is created before the foreign key, and the key has no delete behaviour set
            // here.
            migrationBuilder.CreateIndex(
                name: "IX_PatientPickup_PreSurgeryTaskId",
                table: "PatientPickup",
                column: "PreSurgeryTaskId");

            migrationBuilder.AddForeignKey(
                name: "FK_PatientPickup_PreSurgeryTask_PreSurgeryTaskId",
                table: "PatientPickup",
                column: "PreSurgeryTaskId",
                principalTable: "PreSurgeryTask",
                principalColumn: "Id");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Teardown runs in the reverse order of Up: constraint, then index, then columns.
            migrationBuilder.DropForeignKey(
                name: "FK_PatientPickup_PreSurgeryTask_PreSurgeryTaskId",
                table: "PatientPickup");

            migrationBuilder.DropIndex(
                name: "IX_PatientPickup_PreSurgeryTaskId",
                table: "PatientPickup");

            migrationBuilder.DropColumn(
                name: "EstimatedStartTime",
                table: "PreSurgeryTask");

            migrationBuilder.DropColumn(
                name: "PreSurgeryTaskId",
                table: "PatientPickup");

            migrationBuilder.DropColumn(
                name: "ReadyByUTC",
                table: "PatientPickup");

            // The restored column is nullable, so Task rows come back with no pickup linked.
            migrationBuilder.AddColumn<int>(
                name: "PatientPickupId",
                table: "Task",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_Task_PatientPickupId",
                table: "Task",
                column: "PatientPickupId");

            migrationBuilder.AddForeignKey(
                name: "FK_Task_PatientPickup_PatientPickupId",
                table: "Task",
                column: "PatientPickupId",
                principalTable: "PatientPickup",
                principalColumn: "Id");
        }
    }
}
