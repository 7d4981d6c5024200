/*
 * Adds a nullable unlimited-length DebugView text column to the MainLogs table when the migration
 * is applied, and removes it when rolled back.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220920111945_logs-debugview")]


    /// <inheritdoc />
    public partial class logsdebugview : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable lets existing log rows stay valid without a default value, and
            // nvarchar(max) imposes no length cap.
            migrationBuilder.AddColumn<string>(
                name: "DebugView",
                table: "MainLogs",
                type: "nvarchar(max)",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every DebugView value already stored, so rolling back
            // loses that data.
            migrationBuilder.DropColumn(
                name: "DebugView",
                table: "MainLogs");
        }
    }
}
