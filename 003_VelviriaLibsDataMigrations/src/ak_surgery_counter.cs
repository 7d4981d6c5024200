using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Microsoft.EntityFrameworkCore.Internal;
namespace Velviria.Libs.Data.Migrations
{
    public partial class ak_surgery_counter : Migration
    {
        /// <summary>
        /// Drops the 'AkSurgeryCounterItems' and 'AkSurgeryCounters' tables in the database.
        /// </summary>
        /// <param name="migrationBuilder">
        /// The MigrationBuilder to use for performing the migration operations.
        /// </param>
        /// <remarks>
        /// This method is used to revert the changes made by the migration.
        /// It drops the specified tables in the database.
        /// </remarks>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Items are dropped before counters so that any foreign key from an item row to its
            // counter is gone before the referenced table is removed; reversing the order would
            // fail on a constraint.
            migrationBuilder.DropTable(
                name: "AkSurgeryCounterItems");

            // Dropping the tables also discards every stored count, so rolling back loses that
            // data.
            migrationBuilder.DropTable(
                name: "AkSurgeryCounters");
        }
    }
}
