/*
 * Reverts the marketer migration for DatabaseContext by dropping four marketer tables in a fixed
 * order, with TrMarketerGroups removed last.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20220507124317_marketer")]
    public partial class marketer : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each DropTable call queues an operation that runs in call order, so reordering these
            // changes which table goes first.
            migrationBuilder.DropTable(
                name: "TrMarketerGroupItems");

            migrationBuilder.DropTable(
                name: "TrMarketerGroupPersonGroups");

            migrationBuilder.DropTable(
                name: "TrMarketers");

            // Runs only after the other three marketer tables are gone.
            migrationBuilder.DropTable(
                name: "TrMarketerGroups");
        }
    }
}
