/*
 * Reverts this migration by dropping the AccTankhahPaymentMethodFloats and
 * AccTankhahPaymentMethods tables, which discards every row they hold.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class acc_tankhah_payment_methods : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Both tables must exist when Down runs, so it is meant to follow this migration
            // having been applied.
            migrationBuilder.DropTable(
                name: "AccTankhahPaymentMethodFloats");

            migrationBuilder.DropTable(
                name: "AccTankhahPaymentMethods");
        }
    }
}
