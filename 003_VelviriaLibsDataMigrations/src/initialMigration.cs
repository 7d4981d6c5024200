/*
 * Reverses this migration by removing every table it manages from the database schema. EF Core
 * calls Down when the database is rolled back to an earlier migration, turns each DropTable call
 * into one drop operation, and executes the operations in the order they are written. The sequence
 * matters: a table cannot be dropped while another remaining table still holds a foreign key to
 * it. Moving a call earlier than tables that reference it can make the rollback fail partway.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    public partial class initialMigration : Migration
    {
        /// <summary>
        /// Issues one DropTable per table and nothing else, so it restores no data and recreates
        /// nothing; it only takes the schema back to its state before this migration.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each DropTable passes only a name and no schema, so the table is looked up in the
            // default schema of the connection. A name that does not exist there makes that drop
            // fail, and the operations after it do not run.
            migrationBuilder.DropTable(
                name: "AccDocAutoDescs");

            migrationBuilder.DropTable(
                name: "AccDocReferences");

            migrationBuilder.DropTable(
                name: "AccSelectedAccounts");

            migrationBuilder.DropTable(
                name: "ExReceiveArticles");

            migrationBuilder.DropTable(
                name: "FloatChequeArticles");

            migrationBuilder.DropTable(
                name: "FloatCostCenters");

            migrationBuilder.DropTable(
                name: "FloatDocArticles");

            migrationBuilder.DropTable(
                name: "FloatGroupAccounts");

            migrationBuilder.DropTable(
                name: "FloatItemGroups");

            migrationBuilder.DropTable(
                name: "FloatMarketers");

            migrationBuilder.DropTable(
                name: "FloatProjects");

            migrationBuilder.DropTable(
                name: "MivaroCatAmpers");

            migrationBuilder.DropTable(
                name: "MivaroGuarantees");

            migrationBuilder.DropTable(
                name: "MivaroProductAmpers");

            migrationBuilder.DropTable(
                name: "MivaroSellFactorDaqiItems");

            migrationBuilder.DropTable(
                name: "MivaroSettings");

            migrationBuilder.DropTable(
                name: "MainModuleMenus");

            migrationBuilder.DropTable(
                name: "MainRolePermissions");

            migrationBuilder.DropTable(
                name: "PrProductionArticles");

            migrationBuilder.DropTable(
                name: "TrBackOfBuys");

            migrationBuilder.DropTable(
                name: "TrBackOfSells");

            migrationBuilder.DropTable(
                name: "TrBuyRequestResults");

            migrationBuilder.DropTable(
                name: "TrDiscountItems");

            migrationBuilder.DropTable(
                name: "TrFPMojudis");

            migrationBuilder.DropTable(
                name: "TrPreOrderResults");

            migrationBuilder.DropTable(
                name: "TrProductComponents");

            migrationBuilder.DropTable(
                name: "TrProductPrices");

            migrationBuilder.DropTable(
                name: "TrProductWarehouseMojudis");

            migrationBuilder.DropTable(
                name: "TrUserCashierSettings");

            migrationBuilder.DropTable(
                name: "TrWarehouseFactorArticles");

            migrationBuilder.DropTable(
                name: "TrWarehouseFPStatuses");

            migrationBuilder.DropTable(
                name: "TrWarehouseTransferArticles");

            // Dropping a table removes its rows, indexes and constraints together. Anything stored
            // in these tables is lost on rollback, so the data must be exported first if it is
            // needed.
            migrationBuilder.DropTable(
                name: "ExChequeStatuses");

            migrationBuilder.DropTable(
                name: "ExBanks");

            migrationBuilder.DropTable(
                name: "ExReceives");

            // Tables keep the same relative order throughout. Any new table added to this
            // migration must be placed before every table it references and after every table that
            // references it.
            migrationBuilder.DropTable(
                name: "AccDocArticles");

            migrationBuilder.DropTable(
                name: "MivaroSellFactorProps");

            migrationBuilder.DropTable(
                name: "MainModules");

            migrationBuilder.DropTable(
                name: "MainPermissions");

            migrationBuilder.DropTable(
                name: "PrProductions");

            migrationBuilder.DropTable(
                name: "TrBuyFactorArticles");

            migrationBuilder.DropTable(
                name: "TrSellFactorArticles");

            migrationBuilder.DropTable(
                name: "TrBuyRequestArticles");

            migrationBuilder.DropTable(
                name: "TrDiscounts");

            migrationBuilder.DropTable(
                name: "TrPreOrderArticles");

            migrationBuilder.DropTable(
                name: "TrWarehouseFactors");

            migrationBuilder.DropTable(
                name: "TrWarehouseTransfers");

            // Tables here come after many others in the list, so by the time they are dropped,
            // tables that could still point to them have already been removed.
            migrationBuilder.DropTable(
                name: "ExCheques");

            migrationBuilder.DropTable(
                name: "AccDocs");

            migrationBuilder.DropTable(
                name: "TrBuyFactors");

            migrationBuilder.DropTable(
                name: "TrSellFactors");

            migrationBuilder.DropTable(
                name: "TrBuyRequests");

            migrationBuilder.DropTable(
                name: "TrPriceTypes");

            migrationBuilder.DropTable(
                name: "TrPreOrders");

            migrationBuilder.DropTable(
                name: "TrProducts");

            // The names must match the ones the tables were created with, exactly as spelled.
            // Renaming a table elsewhere without updating this string leaves the drop aimed at a
            // table that is not there.
            migrationBuilder.DropTable(
                name: "MainSaleMali");

            migrationBuilder.DropTable(
                name: "FloatPersons");

            migrationBuilder.DropTable(
                name: "FloatGroups");

            migrationBuilder.DropTable(
                name: "MainUsers");

            migrationBuilder.DropTable(
                name: "TrWarehouses");

            migrationBuilder.DropTable(
                name: "TrCats");

            migrationBuilder.DropTable(
                name: "TrUnits");

            migrationBuilder.DropTable(
                name: "FloatItems");

            migrationBuilder.DropTable(
                name: "MainRoles");

            // This is the last drop, so nothing listed after it can still reference this table
            // when it is removed. It should stay at the end of the list.
            migrationBuilder.DropTable(
                name: "AccAccounts");
        }
    }
}
