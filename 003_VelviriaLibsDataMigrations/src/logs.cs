/*
 * Removes, when this migration is reverted with Entity Framework Core, the MainLogs table and the
 * CreatedAt/UpdatedAt timestamp columns from tables in the Tr, Pr, Main, Mivaro, Float, Ex and Acc
 * groups. Each migrationBuilder call adds one operation to a list. The migrator turns that list
 * into SQL for the configured provider and runs it in the order written. Most tables lose both
 * columns. TrWarehouseFPStatuses, MivaroGuarantees, AccDocs and AccDocArticles lose only
 * UpdatedAt, so their CreatedAt columns stay. Data in the dropped table and columns is discarded,
 * and migrating forward again does not bring it back.
 */
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class logs : Migration
    {
        /// <summary>
        /// The EF Core migrator calls this, not application code, when the target migration lies
        /// before this one. MigrationBuilder only records operations here. Nothing reaches the
        /// database until the method returns and the migrator generates and runs the SQL for the
        /// whole list.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Removes the table together with every row it holds. Log entries written while this
            // migration was applied cannot be recovered by migrating forward again.
            migrationBuilder.DropTable(
                name: "MainLogs");

            // From here on, the calls go one table at a time, CreatedAt and then UpdatedAt. Each
            // DropColumn becomes its own ALTER TABLE statement, so a table that lacks the named
            // column makes the revert fail at that statement.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrWarehouseTransfers");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrWarehouseTransfers");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrWarehouseTransferArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrWarehouseTransferArticles");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrWarehouses");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrWarehouses");

            // TrWarehouseFPStatuses gets only this UpdatedAt drop and no CreatedAt drop. Its
            // CreatedAt column and the values in it remain after the revert.
            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrWarehouseFPStatuses");

            // The two-column pattern resumes with TrWarehouseFactors and holds for every Tr table
            // down to TrBackOfBuys.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrWarehouseFactors");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrWarehouseFactors");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrWarehouseFactorArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrWarehouseFactorArticles");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrUserCashierSettings");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrUserCashierSettings");

            // No two operations in this method name the same table and column, so no column is
            // dropped twice. Adding a second drop for an existing pair would make the generated
            // SQL fail when the migrator reaches it.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrUnits");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrUnits");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrSellFactors");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrSellFactors");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrSellFactorMarketers");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrSellFactorMarketers");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrSellFactorArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrSellFactorArticles");

            // Table and column names are passed as literal strings and are not checked against the
            // model. They must match the database objects the way the provider compares names, or
            // that step fails.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrProductWarehouseMojudis");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrProductWarehouseMojudis");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrProducts");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrProducts");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrProductRelations");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrProductRelations");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrProductPrices");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrProductPrices");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrProductComponents");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrProductComponents");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrPriceTypes");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrPriceTypes");

            // Dropping these columns discards the stored timestamps for every row in TrPreOrders.
            // If the entity model still maps CreatedAt or UpdatedAt for this table, queries that
            // select them will fail against the reverted schema.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrPreOrders");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrPreOrders");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrPreOrderResults");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrPreOrderResults");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrPreOrderArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrPreOrderArticles");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrMarketers");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrMarketers");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrMarketerGroups");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrMarketerGroups");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrMarketerGroupPersonGroups");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrMarketerGroupPersonGroups");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrMarketerGroupItems");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrMarketerGroupItems");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrFPMojudis");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrFPMojudis");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrDiscounts");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrDiscounts");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrDiscountItems");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrDiscountItems");

            // The same pair of drops applies to TrCats and the cashier report tables after it.
            // Each call is independent of the others and alters only the table it names.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrCats");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrCats");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrCashierDailyReports");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrCashierDailyReports");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrCashierDailyReportExpires");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrCashierDailyReportExpires");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrCashierDailyReportBrokens");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrCashierDailyReportBrokens");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrCashierChairs");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrCashierChairs");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrCashierChairArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrCashierChairArticles");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrBuyRequests");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrBuyRequests");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrBuyRequestResults");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrBuyRequestResults");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrBuyRequestArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrBuyRequestArticles");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrBuyFactors");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrBuyFactors");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrBuyFactorArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrBuyFactorArticles");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrBackOfSells");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrBackOfSells");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrBackOfSellMarketers");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrBackOfSellMarketers");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrBackOfSellArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrBackOfSellArticles");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TrBackOfBuys");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "TrBackOfBuys");

            // The Tr tables end above. The Pr production tables follow with the same
            // CreatedAt-then-UpdatedAt pair.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "PrProductions");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "PrProductions");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "PrProductionArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "PrProductionArticles");

            // The Main tables lose their timestamp columns here. MainLogs, in the same group, was
            // already removed whole at the top of the method, so it needs no column drops.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MainUsers");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MainUsers");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MainSettings");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MainSettings");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MainSaleMali");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MainSaleMali");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MainRoles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MainRoles");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MainRolePermissions");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MainRolePermissions");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MainPermissions");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MainPermissions");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MainModules");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MainModules");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MainModuleMenus");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MainModuleMenus");

            // The Mivaro tables are handled in the same pairwise way as the rest. The one
            // exception is MivaroGuarantees, further down.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MivaroSettings");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MivaroSettings");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MivaroSellFactorProps");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MivaroSellFactorProps");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MivaroSellFactorDaqiItems");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MivaroSellFactorDaqiItems");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MivaroProductAmpers");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MivaroProductAmpers");

            // Only UpdatedAt is dropped for MivaroGuarantees, so its CreatedAt column is left
            // untouched by the revert.
            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MivaroGuarantees");

            // After the single UpdatedAt drop on MivaroGuarantees, MivaroDaqiFactors returns to
            // the usual two drops.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MivaroDaqiFactors");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MivaroDaqiFactors");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MivaroDaqiFactorArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MivaroDaqiFactorArticles");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MivaroCatAmpers");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MivaroCatAmpers");

            // The Float tables each lose both columns. No Float table is handled with a single
            // drop.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "FloatProjects");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "FloatProjects");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "FloatPersons");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "FloatPersons");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "FloatPersonRelations");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "FloatPersonRelations");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "FloatMarketers");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "FloatMarketers");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "FloatItems");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "FloatItems");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "FloatItemGroups");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "FloatItemGroups");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "FloatGroups");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "FloatGroups");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "FloatGroupAccounts");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "FloatGroupAccounts");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "FloatDocArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "FloatDocArticles");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "FloatCostCenters");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "FloatCostCenters");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "FloatChequeArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "FloatChequeArticles");

            // The Ex tables follow the same pairing, from ExReceives through ExBanks.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "ExReceives");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "ExReceives");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "ExReceiveArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "ExReceiveArticles");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "ExPayments");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "ExPayments");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "ExPaymentArticles");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "ExPaymentArticles");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "ExChequeStatuses");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "ExChequeStatuses");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "ExCheques");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "ExCheques");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "ExBanks");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "ExBanks");

            // The Acc tables come last. Two of them, AccDocs and AccDocArticles, get only an
            // UpdatedAt drop.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "AccTankhah");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "AccTankhah");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "AccSelectedAccounts");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "AccSelectedAccounts");

            // AccDocs gets no CreatedAt drop, so that column and its values survive the revert
            // while UpdatedAt is removed.
            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "AccDocs");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "AccDocReferences");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "AccDocReferences");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "AccDocAutoDescs");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "AccDocAutoDescs");

            // AccDocArticles, like AccDocs, loses only UpdatedAt and keeps CreatedAt. With
            // TrWarehouseFPStatuses and MivaroGuarantees, this makes four tables handled this way.
            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "AccDocArticles");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "AccAccounts");

            // This is the last operation recorded. Once Down returns and the SQL has run, the
            // migrator removes this migration's row from the migrations history table, so the
            // database then reports the previous migration as the current one.
            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "AccAccounts");
        }
    }
}
