/*
 * Rolls back this migration by dropping the AkPostupCheckLists and AkSurgeryReports tables, in
 * that order.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class ak_postup_checklist : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table deletes its rows too, so rolling back loses checklist data.
            migrationBuilder.DropTable(
                name: "AkPostupCheckLists");

            migrationBuilder.DropTable(
                name: "AkSurgeryReports");
        }
    }
}
