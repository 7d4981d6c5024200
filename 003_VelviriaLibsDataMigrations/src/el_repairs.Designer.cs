using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class el_repairs
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "ElRepairs");

            migrationBuilder.DropTable(
                name: "ElServicePlans");

            migrationBuilder.DropTable(
                name: "ElRepairReasons");

            migrationBuilder.DropTable(
                name: "ElRepairUnits");
        }
    }
}
