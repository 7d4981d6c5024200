/*
 * Prepares this schema for recording who last changed a row and lets "last changed" be empty,
 * across the warehouse, sales, purchasing, cashier, payroll, production, main, float, accounting
 * and clinic-style tables listed below. Up runs in three passes. First, in each table it drops the
 * NOT NULL rule from UpdatedAt and adds a nullable int UpdatedById. Second, it builds a non-unique
 * index on every new column. Third, it ties each column to MainUsers.Id with a foreign key, some
 * with Restrict and the rest with the builder's default NoAction. The Migration attribute
 * registers the class under its id for DatabaseContext, and that id sets where it runs among the
 * other migrations.
 */
#nullable disable
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20231118130522_edited_user")]
    public partial class edited_user : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // UpdatedAt keeps datetime2 as its type, and the only change is that NULL becomes
            // allowed, so values already stored stay as they were. oldClrType and oldType describe
            // the column as it was before, which the provider uses to build the ALTER COLUMN
            // statement.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrWarehouseTransfers",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The new column is nullable and has no default, so every existing
            // TrWarehouseTransfers row gets NULL and no backfill is needed. It is int because the
            // foreign key added further down points it at MainUsers.Id, and the two columns must
            // have matching types for that key to be created.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrWarehouseTransfers",
                type: "int",
                nullable: true);

            // After this runs, a transfer article row may have no UpdatedAt at all, for example
            // one that was inserted and never edited. Any query or mapping that reads this column
            // must therefore accept NULL.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrWarehouseTransferArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The name UpdatedById here must match the name used by the index and foreign key
            // created later for TrWarehouseTransferArticles. Renaming it in one place means
            // renaming it in all three.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrWarehouseTransferArticles",
                type: "int",
                nullable: true);

            // Same nullability change for TrWarehouses. Because only NULL is being permitted, no
            // existing value can violate the new column definition, so the alter cannot fail on
            // existing data.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrWarehouses",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Adding a nullable column to a table that already has rows succeeds without a
            // default. A NOT NULL int here would need a default value, or it would fail on any
            // table that is not empty.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrWarehouses",
                type: "int",
                nullable: true);

            // TrWarehouseFPStatuses gets the same relaxed UpdatedAt. The old and new store types
            // are both datetime2, so the stored precision of existing timestamps is left as it
            // was.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrWarehouseFPStatuses",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL in this column means no updater is recorded. The foreign key added later only
            // checks non-NULL values, so rows can stay NULL indefinitely.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrWarehouseFPStatuses",
                type: "int",
                nullable: true);

            // Relaxes UpdatedAt on TrWarehouseFactors before the new column is added. The two
            // operations on a table do not depend on each other, but the index and key that come
            // later do depend on the column existing.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrWarehouseFactors",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // This column exists before its index and foreign key are created further down in Up.
            // Moving those later calls ahead of this one would make them refer to a column that
            // does not yet exist.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrWarehouseFactors",
                type: "int",
                nullable: true);

            // TrWarehouseFactorArticles: existing UpdatedAt values stay unchanged, and only future
            // inserts or updates can leave the column empty.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrWarehouseFactorArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Starts out NULL in every existing article row, since no value or default is supplied
            // here.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrWarehouseFactorArticles",
                type: "int",
                nullable: true);

            // TrWarehouseAccess also gets nullable UpdatedAt, so this table follows the same rule
            // as the rest of the schema: a row can exist without any update time.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrWarehouseAccess",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The type int and nullable true must stay in step with the entity model. If they do
            // not, the next migration the tooling generates would try to alter this column again.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrWarehouseAccess",
                type: "int",
                nullable: true);

            // TrVariableValues: the column is altered in place rather than dropped and re-added,
            // so its data survives.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrVariableValues",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable foreign-key column for TrVariableValues. Its referencing key, added near
            // the end of Up, uses the default delete behavior rather than Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrVariableValues",
                type: "int",
                nullable: true);

            // TrVariables follows the same pattern: datetime2 stays datetime2, and NOT NULL
            // becomes NULL.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrVariables",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // New rows written after this migration can set UpdatedById to the Id of a MainUsers
            // row. Any value that is neither NULL nor an existing Id will be rejected once the key
            // is in place.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrVariables",
                type: "int",
                nullable: true);

            // TrUserCashierSettings: UpdatedAt may now be empty for settings rows.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrUserCashierSettings",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Existing cashier settings rows get NULL here, which the foreign key added later
            // accepts without checking.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrUserCashierSettings",
                type: "int",
                nullable: true);

            // TrUnits: only nullability changes, so no conversion of stored dates takes place.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrUnits",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrUnits, which is indexed and given a Restrict key further
            // down.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrUnits",
                type: "int",
                nullable: true);

            // TrTaxServiceFactors gets a nullable UpdatedAt, so readers must handle rows without
            // an update time.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrTaxServiceFactors",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL for every row that already exists. Only later writes fill it in.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrTaxServiceFactors",
                type: "int",
                nullable: true);

            // TrTaxFactors: same in-place alteration. oldType datetime2 tells the provider that
            // the store type itself is unchanged.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrTaxFactors",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // int column for TrTaxFactors that will hold a MainUsers.Id value or NULL.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrTaxFactors",
                type: "int",
                nullable: true);

            // TrServices: relaxing NOT NULL cannot fail on existing data, because every stored
            // value is already non-null and therefore still valid.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrServices",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrServices. Its foreign key uses Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrServices",
                type: "int",
                nullable: true);

            // TrServiceFactors UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrServiceFactors",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // With no default given, all existing TrServiceFactors rows hold NULL in this column
            // after the migration.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrServiceFactors",
                type: "int",
                nullable: true);

            // TrServiceFactorArticles: same change as its parent-named table above, applied
            // separately because each table is altered on its own.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrServiceFactorArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for service factor articles. Its key is added later with the
            // default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrServiceFactorArticles",
                type: "int",
                nullable: true);

            // TrSellFactors: after this, UpdatedAt can be NULL on sell factor rows.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrSellFactors",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // TrSellFactors gets its updater column here and a Restrict key further down.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrSellFactors",
                type: "int",
                nullable: true);

            // TrSellFactorMarketers gets the same nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrSellFactorMarketers",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int, NULL on every row that already exists.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrSellFactorMarketers",
                type: "int",
                nullable: true);

            // TrSellFactorArticles: stored timestamps are kept and empty values are now allowed.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrSellFactorArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for sell factor articles, keyed later without an explicit
            // onDelete.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrSellFactorArticles",
                type: "int",
                nullable: true);

            // TrProductWarehouseMojudis: UpdatedAt becomes nullable in place.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrProductWarehouseMojudis",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The new column starts out NULL for every row in this table.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrProductWarehouseMojudis",
                type: "int",
                nullable: true);

            // TrProductVars: nullability is relaxed with type datetime2 unchanged.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrProductVars",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrProductVars. Its key uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrProductVars",
                type: "int",
                nullable: true);

            // TrProducts: products can now exist without an UpdatedAt value.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrProducts",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrProducts, indexed and given a Restrict key further down.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrProducts",
                type: "int",
                nullable: true);

            // TrProductRelations: same nullable UpdatedAt change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrProductRelations",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int, with no default, on TrProductRelations.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrProductRelations",
                type: "int",
                nullable: true);

            // TrProductPrices: relaxing NOT NULL keeps every stored price timestamp as it was.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrProductPrices",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrProductPrices, keyed later without an explicit onDelete.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrProductPrices",
                type: "int",
                nullable: true);

            // TrProductComponents: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrProductComponents",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Every existing component row gets NULL in this column.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrProductComponents",
                type: "int",
                nullable: true);

            // TrProductChars: the alteration changes only the NULL rule.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrProductChars",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrProductChars. Its key uses the builder's default delete
            // behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrProductChars",
                type: "int",
                nullable: true);

            // TrPriceTypes: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrPriceTypes",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrPriceTypes. Its key is added with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrPriceTypes",
                type: "int",
                nullable: true);

            // TrPreOrders: UpdatedAt may now be NULL on pre-order rows.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrPreOrders",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column; existing pre-orders get NULL.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrPreOrders",
                type: "int",
                nullable: true);

            // TrPreOrderResults: same in-place change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrPreOrderResults",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for pre-order results, keyed later with the default delete
            // behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrPreOrderResults",
                type: "int",
                nullable: true);

            // TrPreOrderArticles: stored timestamps are kept and NULL becomes valid.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrPreOrderArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Starts as NULL on every existing pre-order article.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrPreOrderArticles",
                type: "int",
                nullable: true);

            // TrPosDevices: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrPosDevices",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrPosDevices, which gets a Restrict key.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrPosDevices",
                type: "int",
                nullable: true);

            // TrMarketers: only the nullability of UpdatedAt changes.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrMarketers",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int updater column for TrMarketers.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrMarketers",
                type: "int",
                nullable: true);

            // TrMarketerGroups: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrMarketerGroups",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Existing marketer groups get NULL here.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrMarketerGroups",
                type: "int",
                nullable: true);

            // TrMarketerGroupPersonGroups: same nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrMarketerGroupPersonGroups",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for this link table. Its key uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrMarketerGroupPersonGroups",
                type: "int",
                nullable: true);

            // TrMarketerGroupItems: in-place relaxation of NOT NULL.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrMarketerGroupItems",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int; NULL until a later write sets it.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrMarketerGroupItems",
                type: "int",
                nullable: true);

            // TrFPMojudis: UpdatedAt becomes nullable.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrFPMojudis",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrFPMojudis. Its key uses Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrFPMojudis",
                type: "int",
                nullable: true);

            // TrFloatMarketers: same nullable change on datetime2.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrFloatMarketers",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrFloatMarketers. Its key is added without an explicit
            // onDelete.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrFloatMarketers",
                type: "int",
                nullable: true);

            // TrExternalFactors: existing values are kept and empty values are now allowed.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrExternalFactors",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column with no default.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrExternalFactors",
                type: "int",
                nullable: true);

            // TrDiscounts: UpdatedAt may now be NULL.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrDiscounts",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrDiscounts, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrDiscounts",
                type: "int",
                nullable: true);

            // TrDiscountItems: same alteration as on its parent-named table.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrDiscountItems",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL for every existing discount item.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrDiscountItems",
                type: "int",
                nullable: true);

            // TrChars: only the NULL rule of UpdatedAt changes.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrChars",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int updater column for TrChars.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrChars",
                type: "int",
                nullable: true);

            // TrCats: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrCats",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrCats, which gets a Restrict key.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrCats",
                type: "int",
                nullable: true);

            // TrCashierPosDevices: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrCashierPosDevices",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for cashier POS devices. Its key uses the default delete
            // behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrCashierPosDevices",
                type: "int",
                nullable: true);

            // TrCashierDailyReports: datetime2 is kept and NULL is allowed.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrCashierDailyReports",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Existing daily reports get NULL in this column.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrCashierDailyReports",
                type: "int",
                nullable: true);

            // TrCashierDailyReportExpires: same in-place change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrCashierDailyReportExpires",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column. Its key is added without onDelete.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrCashierDailyReportExpires",
                type: "int",
                nullable: true);

            // TrCashierDailyReportBrokens: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrCashierDailyReportBrokens",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL for every existing row, keyed later with the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrCashierDailyReportBrokens",
                type: "int",
                nullable: true);

            // TrCashierChairs: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrCashierChairs",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrCashierChairs, which gets a Restrict key.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrCashierChairs",
                type: "int",
                nullable: true);

            // TrCashierChairArticles: stored timestamps stay and NULL becomes valid.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrCashierChairArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int, NULL on existing chair articles.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrCashierChairArticles",
                type: "int",
                nullable: true);

            // TrBuyRequests: UpdatedAt may now be empty.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrBuyRequests",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrBuyRequests, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrBuyRequests",
                type: "int",
                nullable: true);

            // TrBuyRequestResults: same nullable change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrBuyRequestResults",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for buy request results. Its key uses the default delete
            // behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrBuyRequestResults",
                type: "int",
                nullable: true);

            // TrBuyRequestArticles: relaxes NOT NULL in place.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrBuyRequestArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Starts as NULL on every existing buy request article.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrBuyRequestArticles",
                type: "int",
                nullable: true);

            // TrBuyFactors: UpdatedAt becomes nullable.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrBuyFactors",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrBuyFactors, which gets a Restrict key.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrBuyFactors",
                type: "int",
                nullable: true);

            // TrBuyFactorArticles: same change on datetime2.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrBuyFactorArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column with no default.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrBuyFactorArticles",
                type: "int",
                nullable: true);

            // TrBackOfSells: UpdatedAt may be NULL from now on.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrBackOfSells",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrBackOfSells, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrBackOfSells",
                type: "int",
                nullable: true);

            // TrBackOfSellMarketers: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrBackOfSellMarketers",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing rows. Its key is added without onDelete.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrBackOfSellMarketers",
                type: "int",
                nullable: true);

            // TrBackOfSellArticles: in-place nullability change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrBackOfSellArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int updater column.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrBackOfSellArticles",
                type: "int",
                nullable: true);

            // TrBackOfBuysArticles is altered here, ahead of TrBackOfBuys. Nothing in these column
            // steps depends on table order.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrBackOfBuysArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrBackOfBuysArticles, keyed with the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrBackOfBuysArticles",
                type: "int",
                nullable: true);

            // TrBackOfBuys: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrBackOfBuys",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrBackOfBuys, which gets a Restrict key.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrBackOfBuys",
                type: "int",
                nullable: true);

            // TrArticleProductVars: same nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrArticleProductVars",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL for every existing row in this table.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrArticleProductVars",
                type: "int",
                nullable: true);

            // TrAnbargardani: stored timestamps are kept and NULL becomes valid.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "TrAnbargardani",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for TrAnbargardani, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "TrAnbargardani",
                type: "int",
                nullable: true);

            // CaldalinPersons: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "CaldalinPersons",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column. Its key uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "CaldalinPersons",
                type: "int",
                nullable: true);

            // CaldalinCharges: only the NULL rule changes.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "CaldalinCharges",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for CaldalinCharges, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "CaldalinCharges",
                type: "int",
                nullable: true);

            // CaldalinChargePersons: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "CaldalinChargePersons",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing rows, keyed later without an explicit onDelete.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "CaldalinChargePersons",
                type: "int",
                nullable: true);

            // SalWorkPlaces: same in-place alteration.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "SalWorkPlaces",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int updater column for SalWorkPlaces.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "SalWorkPlaces",
                type: "int",
                nullable: true);

            // SalShifts: UpdatedAt may now be NULL.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "SalShifts",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for SalShifts, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "SalShifts",
                type: "int",
                nullable: true);

            // SalRulings: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "SalRulings",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on every existing ruling row.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "SalRulings",
                type: "int",
                nullable: true);

            // SalRoles: only nullability changes.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "SalRoles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for SalRoles, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "SalRoles",
                type: "int",
                nullable: true);

            // SalPersonels: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "SalPersonels",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for SalPersonels. Its key uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "SalPersonels",
                type: "int",
                nullable: true);

            // SalPersonelContracts: same change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "SalPersonelContracts",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column, NULL on existing contracts.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "SalPersonelContracts",
                type: "int",
                nullable: true);

            // SalDefs: stored values are kept and NULL becomes valid.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "SalDefs",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for SalDefs, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "SalDefs",
                type: "int",
                nullable: true);

            // PrProductions: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "PrProductions",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for PrProductions, which gets a Restrict key.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "PrProductions",
                type: "int",
                nullable: true);

            // PrProductionArticles: in-place relaxation.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "PrProductionArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing rows. Its key uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "PrProductionArticles",
                type: "int",
                nullable: true);

            // MainUsers, the table every new UpdatedById points at, gets the same nullable
            // UpdatedAt as the others.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "MainUsers",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Gives MainUsers its own UpdatedById, so a user row can reference the user who last
            // changed it. This column becomes a self-referencing key later in Up.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "MainUsers",
                type: "int",
                nullable: true);

            // MainSettings: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "MainSettings",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for MainSettings, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "MainSettings",
                type: "int",
                nullable: true);

            // MainSaleMali: same nullable change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "MainSaleMali",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int, NULL on existing rows.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "MainSaleMali",
                type: "int",
                nullable: true);

            // MainRoles: only the NULL rule changes.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "MainRoles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for MainRoles, which gets a Restrict key.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "MainRoles",
                type: "int",
                nullable: true);

            // MainRolePermissions: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "MainRolePermissions",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column for the role–permission table.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "MainRolePermissions",
                type: "int",
                nullable: true);

            // MainProviences: in-place change to datetime2 NULL.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "MainProviences",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for MainProviences, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "MainProviences",
                type: "int",
                nullable: true);

            // MainPermissions: UpdatedAt may now be empty.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "MainPermissions",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on every existing permission row.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "MainPermissions",
                type: "int",
                nullable: true);

            // MainModules: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "MainModules",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for MainModules, which gets a Restrict key.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "MainModules",
                type: "int",
                nullable: true);

            // MainModuleMenus: same change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "MainModuleMenus",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int updater column.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "MainModuleMenus",
                type: "int",
                nullable: true);

            // MainLogs: stored timestamps are kept and NULL becomes valid.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "MainLogs",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for MainLogs, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "MainLogs",
                type: "int",
                nullable: true);

            // MainCities: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "MainCities",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing city rows.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "MainCities",
                type: "int",
                nullable: true);

            // FloatProjects: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "FloatProjects",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for FloatProjects, which gets a Restrict key.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "FloatProjects",
                type: "int",
                nullable: true);

            // FloatPersons: only nullability changes.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "FloatPersons",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column for FloatPersons.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "FloatPersons",
                type: "int",
                nullable: true);

            // FloatPersonRelations: same in-place change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "FloatPersonRelations",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for FloatPersonRelations. Its key uses the default delete
            // behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "FloatPersonRelations",
                type: "int",
                nullable: true);

            // FloatMarketers: UpdatedAt may now be NULL. This is a different table from
            // TrFloatMarketers above.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "FloatMarketers",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for FloatMarketers, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "FloatMarketers",
                type: "int",
                nullable: true);

            // FloatItems: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "FloatItems",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing float items.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "FloatItems",
                type: "int",
                nullable: true);

            // FloatItemGroups: same change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "FloatItemGroups",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for FloatItemGroups. Its key uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "FloatItemGroups",
                type: "int",
                nullable: true);

            // FloatGroups: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "FloatGroups",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for FloatGroups, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "FloatGroups",
                type: "int",
                nullable: true);

            // FloatGroupRoles: in-place relaxation.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "FloatGroupRoles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column. Its key is added without onDelete.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "FloatGroupRoles",
                type: "int",
                nullable: true);

            // FloatGroupAccounts: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "FloatGroupAccounts",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing rows. Its key uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "FloatGroupAccounts",
                type: "int",
                nullable: true);

            // FloatDocArticles: same change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "FloatDocArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for FloatDocArticles. Its key uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "FloatDocArticles",
                type: "int",
                nullable: true);

            // FloatCostCenters: stored values are kept and NULL becomes valid.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "FloatCostCenters",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for FloatCostCenters, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "FloatCostCenters",
                type: "int",
                nullable: true);

            // FloatChequeArticles: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "FloatChequeArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int updater column.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "FloatChequeArticles",
                type: "int",
                nullable: true);

            // ExReceives: UpdatedAt may now be empty.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "ExReceives",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for ExReceives, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "ExReceives",
                type: "int",
                nullable: true);

            // ExReceiveArticles: same in-place change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "ExReceiveArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing rows. Its key uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "ExReceiveArticles",
                type: "int",
                nullable: true);

            // ExPayments: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "ExPayments",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for ExPayments, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "ExPayments",
                type: "int",
                nullable: true);

            // ExPaymentArticles: only nullability changes.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "ExPaymentArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column. Its key is added without onDelete.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "ExPaymentArticles",
                type: "int",
                nullable: true);

            // ExChequeStatuses: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "ExChequeStatuses",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing cheque status rows.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "ExChequeStatuses",
                type: "int",
                nullable: true);

            // ExCheques: same nullable change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "ExCheques",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for ExCheques. Its key uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "ExCheques",
                type: "int",
                nullable: true);

            // ExBanks: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "ExBanks",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for ExBanks, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "ExBanks",
                type: "int",
                nullable: true);

            // ArgArticleSellers: in-place relaxation.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "ArgArticleSellers",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int, NULL on existing rows.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "ArgArticleSellers",
                type: "int",
                nullable: true);

            // AkTurns: UpdatedAt may now be NULL.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkTurns",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AkTurns, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkTurns",
                type: "int",
                nullable: true);

            // AkTurnReports: same change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkTurnReports",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkTurnReports",
                type: "int",
                nullable: true);

            // AkTurnReportItems: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkTurnReportItems",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing report items.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkTurnReportItems",
                type: "int",
                nullable: true);

            // AkTurnReceives: stored values are kept and NULL becomes valid.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkTurnReceives",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AkTurnReceives, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkTurnReceives",
                type: "int",
                nullable: true);

            // AkTurnDescs: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkTurnDescs",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AkTurnDescs. Its key uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkTurnDescs",
                type: "int",
                nullable: true);

            // AkSurgeryServices: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkSurgeryServices",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkSurgeryServices",
                type: "int",
                nullable: true);

            // AkSurgeryReceives: same in-place change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkSurgeryReceives",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AkSurgeryReceives. Its key uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkSurgeryReceives",
                type: "int",
                nullable: true);

            // AkSurgeryCounters: only nullability changes.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkSurgeryCounters",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing counter rows.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkSurgeryCounters",
                type: "int",
                nullable: true);

            // AkSurgeryCounterItems: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkSurgeryCounterItems",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int updater column.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkSurgeryCounterItems",
                type: "int",
                nullable: true);

            // AkSurgeryCheckList: UpdatedAt may now be NULL.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkSurgeryCheckList",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AkSurgeryCheckList, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkSurgeryCheckList",
                type: "int",
                nullable: true);

            // AkSurgery: same change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkSurgery",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column, NULL on existing rows.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkSurgery",
                type: "int",
                nullable: true);

            // AkServiceSections: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkServiceSections",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AkServiceSections, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkServiceSections",
                type: "int",
                nullable: true);

            // AkServices: stored values are kept and NULL becomes valid.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkServices",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int updater column.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkServices",
                type: "int",
                nullable: true);

            // AkPreSurgeryTasks: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkPreSurgeryTasks",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing task rows.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkPreSurgeryTasks",
                type: "int",
                nullable: true);

            // AkPositions: in-place relaxation.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkPositions",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AkPositions, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkPositions",
                type: "int",
                nullable: true);

            // AkPersonels: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkPersonels",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column. This is a separate table from SalPersonels.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkPersonels",
                type: "int",
                nullable: true);

            // AkPermissionGroups: same change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkPermissionGroups",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing permission groups.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkPermissionGroups",
                type: "int",
                nullable: true);

            // AkPatients: UpdatedAt may now be NULL.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkPatients",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AkPatients, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkPatients",
                type: "int",
                nullable: true);

            // AkPatientAttachments: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkPatientAttachments",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AkPatientAttachments. Its key uses the default delete
            // behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkPatientAttachments",
                type: "int",
                nullable: true);

            // AkLogs: only nullability changes.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkLogs",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int updater column.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkLogs",
                type: "int",
                nullable: true);

            // AkHolidays: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkHolidays",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing holiday rows.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkHolidays",
                type: "int",
                nullable: true);

            // AkDoctorServices: same in-place change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkDoctorServices",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AkDoctorServices. Its key uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkDoctorServices",
                type: "int",
                nullable: true);

            // AkDoctorSchedules: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkDoctorSchedules",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AkDoctorSchedules. Its key also uses the default delete
            // behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkDoctorSchedules",
                type: "int",
                nullable: true);

            // AkDoctors: stored values are kept and NULL becomes valid.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkDoctors",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AkDoctors, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkDoctors",
                type: "int",
                nullable: true);

            // AkClinics: UpdatedAt may now be empty.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AkClinics",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column, NULL on existing clinics.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AkClinics",
                type: "int",
                nullable: true);

            // AccTankhah: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AccTankhah",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AccTankhah, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AccTankhah",
                type: "int",
                nullable: true);

            // AccSelectedAccounts: same change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AccSelectedAccounts",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable int updater column.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AccSelectedAccounts",
                type: "int",
                nullable: true);

            // AccDocs: UpdatedAt becomes optional.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AccDocs",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AccDocs, keyed with Restrict.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AccDocs",
                type: "int",
                nullable: true);

            // AccDocReferences: in-place relaxation.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AccDocReferences",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // The updater column for AccDocReferences. Its key is the first in the key pass that
            // uses the default delete behavior.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AccDocReferences",
                type: "int",
                nullable: true);

            // AccDocAutoDescs: nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AccDocAutoDescs",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // NULL on existing rows.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AccDocAutoDescs",
                type: "int",
                nullable: true);

            // AccDocArticles: same change.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AccDocArticles",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Nullable updater column.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AccDocArticles",
                type: "int",
                nullable: true);

            // AccAccounts is the last table in the column pass. Once this runs, each listed table
            // has a nullable UpdatedAt.
            migrationBuilder.AlterColumn<DateTime>(
                name: "UpdatedAt",
                table: "AccAccounts",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // Once this runs, every listed table has UpdatedById, so the index and key passes that
            // follow can refer to it.
            migrationBuilder.AddColumn<int>(
                name: "UpdatedById",
                table: "AccAccounts",
                type: "int",
                nullable: true);

            // The index pass begins. Each index is created without a unique flag, so many rows can
            // share the same updater and many rows can hold NULL. The names follow the
            // IX_table_column pattern.
            migrationBuilder.CreateIndex(
                name: "IX_TrWarehouseTransfers_UpdatedById",
                table: "TrWarehouseTransfers",
                column: "UpdatedById");

            // Indexes UpdatedById on transfer articles. This speeds up finding rows changed by a
            // given user, and it lets the database find rows that reference a user when that
            // user's row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_TrWarehouseTransferArticles_UpdatedById",
                table: "TrWarehouseTransferArticles",
                column: "UpdatedById");

            // Non-unique index for TrWarehouses. It is built here, while every value is still
            // NULL.
            migrationBuilder.CreateIndex(
                name: "IX_TrWarehouses_UpdatedById",
                table: "TrWarehouses",
                column: "UpdatedById");

            // Index for TrWarehouseFPStatuses. The index name must match the model's name for it,
            // or later migrations will try to rename or rebuild it.
            migrationBuilder.CreateIndex(
                name: "IX_TrWarehouseFPStatuses_UpdatedById",
                table: "TrWarehouseFPStatuses",
                column: "UpdatedById");

            // Index for TrWarehouseFactors. These indexes are built after all columns exist and
            // before any foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_TrWarehouseFactors_UpdatedById",
                table: "TrWarehouseFactors",
                column: "UpdatedById");

            // Index for TrWarehouseFactorArticles.
            migrationBuilder.CreateIndex(
                name: "IX_TrWarehouseFactorArticles_UpdatedById",
                table: "TrWarehouseFactorArticles",
                column: "UpdatedById");

            // Index for TrWarehouseAccess.
            migrationBuilder.CreateIndex(
                name: "IX_TrWarehouseAccess_UpdatedById",
                table: "TrWarehouseAccess",
                column: "UpdatedById");

            // Index for TrVariableValues.
            migrationBuilder.CreateIndex(
                name: "IX_TrVariableValues_UpdatedById",
                table: "TrVariableValues",
                column: "UpdatedById");

            // Index for TrVariables.
            migrationBuilder.CreateIndex(
                name: "IX_TrVariables_UpdatedById",
                table: "TrVariables",
                column: "UpdatedById");

            // Index for TrUserCashierSettings.
            migrationBuilder.CreateIndex(
                name: "IX_TrUserCashierSettings_UpdatedById",
                table: "TrUserCashierSettings",
                column: "UpdatedById");

            // Index for TrUnits.
            migrationBuilder.CreateIndex(
                name: "IX_TrUnits_UpdatedById",
                table: "TrUnits",
                column: "UpdatedById");

            // Index for TrTaxServiceFactors.
            migrationBuilder.CreateIndex(
                name: "IX_TrTaxServiceFactors_UpdatedById",
                table: "TrTaxServiceFactors",
                column: "UpdatedById");

            // Index for TrTaxFactors.
            migrationBuilder.CreateIndex(
                name: "IX_TrTaxFactors_UpdatedById",
                table: "TrTaxFactors",
                column: "UpdatedById");

            // Index for TrServices.
            migrationBuilder.CreateIndex(
                name: "IX_TrServices_UpdatedById",
                table: "TrServices",
                column: "UpdatedById");

            // Index for TrServiceFactors.
            migrationBuilder.CreateIndex(
                name: "IX_TrServiceFactors_UpdatedById",
                table: "TrServiceFactors",
                column: "UpdatedById");

            // Index for TrServiceFactorArticles.
            migrationBuilder.CreateIndex(
                name: "IX_TrServiceFactorArticles_UpdatedById",
                table: "TrServiceFactorArticles",
                column: "UpdatedById");

            // Index for TrSellFactors.
            migrationBuilder.CreateIndex(
                name: "IX_TrSellFactors_UpdatedById",
                table: "TrSellFactors",
                column: "UpdatedById");

            // Index for TrSellFactorMarketers.
            migrationBuilder.CreateIndex(
                name: "IX_TrSellFactorMarketers_UpdatedById",
                table: "TrSellFactorMarketers",
                column: "UpdatedById");

            // Index for TrSellFactorArticles.
            migrationBuilder.CreateIndex(
                name: "IX_TrSellFactorArticles_UpdatedById",
                table: "TrSellFactorArticles",
                column: "UpdatedById");

            // Index for TrProductWarehouseMojudis.
            migrationBuilder.CreateIndex(
                name: "IX_TrProductWarehouseMojudis_UpdatedById",
                table: "TrProductWarehouseMojudis",
                column: "UpdatedById");

            // Index for TrProductVars.
            migrationBuilder.CreateIndex(
                name: "IX_TrProductVars_UpdatedById",
                table: "TrProductVars",
                column: "UpdatedById");

            // Index for TrProducts.
            migrationBuilder.CreateIndex(
                name: "IX_TrProducts_UpdatedById",
                table: "TrProducts",
                column: "UpdatedById");

            // Index for TrProductRelations.
            migrationBuilder.CreateIndex(
                name: "IX_TrProductRelations_UpdatedById",
                table: "TrProductRelations",
                column: "UpdatedById");

            // Index for TrProductPrices.
            migrationBuilder.CreateIndex(
                name: "IX_TrProductPrices_UpdatedById",
                table: "TrProductPrices",
                column: "UpdatedById");

            // Index for TrProductComponents.
            migrationBuilder.CreateIndex(
                name: "IX_TrProductComponents_UpdatedById",
                table: "TrProductComponents",
                column: "UpdatedById");

            // Index for TrProductChars.
            migrationBuilder.CreateIndex(
                name: "IX_TrProductChars_UpdatedById",
                table: "TrProductChars",
                column: "UpdatedById");

            // Index for TrPriceTypes.
            migrationBuilder.CreateIndex(
                name: "IX_TrPriceTypes_UpdatedById",
                table: "TrPriceTypes",
                column: "UpdatedById");

            // Index for TrPreOrders.
            migrationBuilder.CreateIndex(
                name: "IX_TrPreOrders_UpdatedById",
                table: "TrPreOrders",
                column: "UpdatedById");

            // Index for TrPreOrderResults.
            migrationBuilder.CreateIndex(
                name: "IX_TrPreOrderResults_UpdatedById",
                table: "TrPreOrderResults",
                column: "UpdatedById");

            // Index for TrPreOrderArticles.
            migrationBuilder.CreateIndex(
                name: "IX_TrPreOrderArticles_UpdatedById",
                table: "TrPreOrderArticles",
                column: "UpdatedById");

            // Index for TrPosDevices.
            migrationBuilder.CreateIndex(
                name: "IX_TrPosDevices_UpdatedById",
                table: "TrPosDevices",
                column: "UpdatedById");

            // Index for TrMarketers.
            migrationBuilder.CreateIndex(
                name: "IX_TrMarketers_UpdatedById",
                table: "TrMarketers",
                column: "UpdatedById");

            // Index for TrMarketerGroups.
            migrationBuilder.CreateIndex(
                name: "IX_TrMarketerGroups_UpdatedById",
                table: "TrMarketerGroups",
                column: "UpdatedById");

            // Index for TrMarketerGroupPersonGroups.
            migrationBuilder.CreateIndex(
                name: "IX_TrMarketerGroupPersonGroups_UpdatedById",
                table: "TrMarketerGroupPersonGroups",
                column: "UpdatedById");

            // Index for TrMarketerGroupItems.
            migrationBuilder.CreateIndex(
                name: "IX_TrMarketerGroupItems_UpdatedById",
                table: "TrMarketerGroupItems",
                column: "UpdatedById");

            // Index for TrFPMojudis.
            migrationBuilder.CreateIndex(
                name: "IX_TrFPMojudis_UpdatedById",
                table: "TrFPMojudis",
                column: "UpdatedById");

            // Index for TrFloatMarketers.
            migrationBuilder.CreateIndex(
                name: "IX_TrFloatMarketers_UpdatedById",
                table: "TrFloatMarketers",
                column: "UpdatedById");

            // Index for TrExternalFactors.
            migrationBuilder.CreateIndex(
                name: "IX_TrExternalFactors_UpdatedById",
                table: "TrExternalFactors",
                column: "UpdatedById");

            // Index for TrDiscounts.
            migrationBuilder.CreateIndex(
                name: "IX_TrDiscounts_UpdatedById",
                table: "TrDiscounts",
                column: "UpdatedById");

            // Index for TrDiscountItems.
            migrationBuilder.CreateIndex(
                name: "IX_TrDiscountItems_UpdatedById",
                table: "TrDiscountItems",
                column: "UpdatedById");

            // Index for TrChars.
            migrationBuilder.CreateIndex(
                name: "IX_TrChars_UpdatedById",
                table: "TrChars",
                column: "UpdatedById");

            // Index for TrCats.
            migrationBuilder.CreateIndex(
                name: "IX_TrCats_UpdatedById",
                table: "TrCats",
                column: "UpdatedById");

            // Index for TrCashierPosDevices.
            migrationBuilder.CreateIndex(
                name: "IX_TrCashierPosDevices_UpdatedById",
                table: "TrCashierPosDevices",
                column: "UpdatedById");

            // Index for TrCashierDailyReports.
            migrationBuilder.CreateIndex(
                name: "IX_TrCashierDailyReports_UpdatedById",
                table: "TrCashierDailyReports",
                column: "UpdatedById");

            // Index for TrCashierDailyReportExpires.
            migrationBuilder.CreateIndex(
                name: "IX_TrCashierDailyReportExpires_UpdatedById",
                table: "TrCashierDailyReportExpires",
                column: "UpdatedById");

            // Index for TrCashierDailyReportBrokens.
            migrationBuilder.CreateIndex(
                name: "IX_TrCashierDailyReportBrokens_UpdatedById",
                table: "TrCashierDailyReportBrokens",
                column: "UpdatedById");

            // Index for TrCashierChairs.
            migrationBuilder.CreateIndex(
                name: "IX_TrCashierChairs_UpdatedById",
                table: "TrCashierChairs",
                column: "UpdatedById");

            // Index for TrCashierChairArticles.
            migrationBuilder.CreateIndex(
                name: "IX_TrCashierChairArticles_UpdatedById",
                table: "TrCashierChairArticles",
                column: "UpdatedById");

            // Index for TrBuyRequests.
            migrationBuilder.CreateIndex(
                name: "IX_TrBuyRequests_UpdatedById",
                table: "TrBuyRequests",
                column: "UpdatedById");

            // Index for TrBuyRequestResults.
            migrationBuilder.CreateIndex(
                name: "IX_TrBuyRequestResults_UpdatedById",
                table: "TrBuyRequestResults",
                column: "UpdatedById");

            // Index for TrBuyRequestArticles.
            migrationBuilder.CreateIndex(
                name: "IX_TrBuyRequestArticles_UpdatedById",
                table: "TrBuyRequestArticles",
                column: "UpdatedById");

            // Index for TrBuyFactors.
            migrationBuilder.CreateIndex(
                name: "IX_TrBuyFactors_UpdatedById",
                table: "TrBuyFactors",
                column: "UpdatedById");

            // Index for TrBuyFactorArticles.
            migrationBuilder.CreateIndex(
                name: "IX_TrBuyFactorArticles_UpdatedById",
                table: "TrBuyFactorArticles",
                column: "UpdatedById");

            // Index for TrBackOfSells.
            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfSells_UpdatedById",
                table: "TrBackOfSells",
                column: "UpdatedById");

            // Index for TrBackOfSellMarketers.
            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfSellMarketers_UpdatedById",
                table: "TrBackOfSellMarketers",
                column: "UpdatedById");

            // Index for TrBackOfSellArticles.
            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfSellArticles_UpdatedById",
                table: "TrBackOfSellArticles",
                column: "UpdatedById");

            // Index for TrBackOfBuysArticles.
            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfBuysArticles_UpdatedById",
                table: "TrBackOfBuysArticles",
                column: "UpdatedById");

            // Index for TrBackOfBuys.
            migrationBuilder.CreateIndex(
                name: "IX_TrBackOfBuys_UpdatedById",
                table: "TrBackOfBuys",
                column: "UpdatedById");

            // Index for TrArticleProductVars.
            migrationBuilder.CreateIndex(
                name: "IX_TrArticleProductVars_UpdatedById",
                table: "TrArticleProductVars",
                column: "UpdatedById");

            // Index for TrAnbargardani.
            migrationBuilder.CreateIndex(
                name: "IX_TrAnbargardani_UpdatedById",
                table: "TrAnbargardani",
                column: "UpdatedById");

            // Index for CaldalinPersons.
            migrationBuilder.CreateIndex(
                name: "IX_CaldalinPersons_UpdatedById",
                table: "CaldalinPersons",
                column: "UpdatedById");

            // Index for CaldalinCharges.
            migrationBuilder.CreateIndex(
                name: "IX_CaldalinCharges_UpdatedById",
                table: "CaldalinCharges",
                column: "UpdatedById");

            // Index for CaldalinChargePersons.
            migrationBuilder.CreateIndex(
                name: "IX_CaldalinChargePersons_UpdatedById",
                table: "CaldalinChargePersons",
                column: "UpdatedById");

            // Index for SalWorkPlaces.
            migrationBuilder.CreateIndex(
                name: "IX_SalWorkPlaces_UpdatedById",
                table: "SalWorkPlaces",
                column: "UpdatedById");

            // Index for SalShifts.
            migrationBuilder.CreateIndex(
                name: "IX_SalShifts_UpdatedById",
                table: "SalShifts",
                column: "UpdatedById");

            // Index for SalRulings.
            migrationBuilder.CreateIndex(
                name: "IX_SalRulings_UpdatedById",
                table: "SalRulings",
                column: "UpdatedById");

            // Index for SalRoles.
            migrationBuilder.CreateIndex(
                name: "IX_SalRoles_UpdatedById",
                table: "SalRoles",
                column: "UpdatedById");

            // Index for SalPersonels.
            migrationBuilder.CreateIndex(
                name: "IX_SalPersonels_UpdatedById",
                table: "SalPersonels",
                column: "UpdatedById");

            // Index for SalPersonelContracts.
            migrationBuilder.CreateIndex(
                name: "IX_SalPersonelContracts_UpdatedById",
                table: "SalPersonelContracts",
                column: "UpdatedById");

            // Index for SalDefs.
            migrationBuilder.CreateIndex(
                name: "IX_SalDefs_UpdatedById",
                table: "SalDefs",
                column: "UpdatedById");

            // Index for PrProductions.
            migrationBuilder.CreateIndex(
                name: "IX_PrProductions_UpdatedById",
                table: "PrProductions",
                column: "UpdatedById");

            // Index for PrProductionArticles.
            migrationBuilder.CreateIndex(
                name: "IX_PrProductionArticles_UpdatedById",
                table: "PrProductionArticles",
                column: "UpdatedById");

            // Indexes MainUsers.UpdatedById, the column that will point back into MainUsers
            // itself. It lets the database find the users changed by a given user.
            migrationBuilder.CreateIndex(
                name: "IX_MainUsers_UpdatedById",
                table: "MainUsers",
                column: "UpdatedById");

            // Index for MainSettings.
            migrationBuilder.CreateIndex(
                name: "IX_MainSettings_UpdatedById",
                table: "MainSettings",
                column: "UpdatedById");

            // Index for MainSaleMali.
            migrationBuilder.CreateIndex(
                name: "IX_MainSaleMali_UpdatedById",
                table: "MainSaleMali",
                column: "UpdatedById");

            // Index for MainRoles.
            migrationBuilder.CreateIndex(
                name: "IX_MainRoles_UpdatedById",
                table: "MainRoles",
                column: "UpdatedById");

            // Index for MainRolePermissions.
            migrationBuilder.CreateIndex(
                name: "IX_MainRolePermissions_UpdatedById",
                table: "MainRolePermissions",
                column: "UpdatedById");

            // Index for MainProviences.
            migrationBuilder.CreateIndex(
                name: "IX_MainProviences_UpdatedById",
                table: "MainProviences",
                column: "UpdatedById");

            // Index for MainPermissions.
            migrationBuilder.CreateIndex(
                name: "IX_MainPermissions_UpdatedById",
                table: "MainPermissions",
                column: "UpdatedById");

            // Index for MainModules.
            migrationBuilder.CreateIndex(
                name: "IX_MainModules_UpdatedById",
                table: "MainModules",
                column: "UpdatedById");

            // Index for MainModuleMenus.
            migrationBuilder.CreateIndex(
                name: "IX_MainModuleMenus_UpdatedById",
                table: "MainModuleMenus",
                column: "UpdatedById");

            // Index for MainLogs.
            migrationBuilder.CreateIndex(
                name: "IX_MainLogs_UpdatedById",
                table: "MainLogs",
                column: "UpdatedById");

            // Index for MainCities.
            migrationBuilder.CreateIndex(
                name: "IX_MainCities_UpdatedById",
                table: "MainCities",
                column: "UpdatedById");

            // Index for FloatProjects.
            migrationBuilder.CreateIndex(
                name: "IX_FloatProjects_UpdatedById",
                table: "FloatProjects",
                column: "UpdatedById");

            // Index for FloatPersons.
            migrationBuilder.CreateIndex(
                name: "IX_FloatPersons_UpdatedById",
                table: "FloatPersons",
                column: "UpdatedById");

            // Index for FloatPersonRelations.
            migrationBuilder.CreateIndex(
                name: "IX_FloatPersonRelations_UpdatedById",
                table: "FloatPersonRelations",
                column: "UpdatedById");

            // Index for FloatMarketers.
            migrationBuilder.CreateIndex(
                name: "IX_FloatMarketers_UpdatedById",
                table: "FloatMarketers",
                column: "UpdatedById");

            // Index for FloatItems.
            migrationBuilder.CreateIndex(
                name: "IX_FloatItems_UpdatedById",
                table: "FloatItems",
                column: "UpdatedById");

            // Index for FloatItemGroups.
            migrationBuilder.CreateIndex(
                name: "IX_FloatItemGroups_UpdatedById",
                table: "FloatItemGroups",
                column: "UpdatedById");

            // Index for FloatGroups.
            migrationBuilder.CreateIndex(
                name: "IX_FloatGroups_UpdatedById",
                table: "FloatGroups",
                column: "UpdatedById");

            // Index for FloatGroupRoles.
            migrationBuilder.CreateIndex(
                name: "IX_FloatGroupRoles_UpdatedById",
                table: "FloatGroupRoles",
                column: "UpdatedById");

            // Index for FloatGroupAccounts.
            migrationBuilder.CreateIndex(
                name: "IX_FloatGroupAccounts_UpdatedById",
                table: "FloatGroupAccounts",
                column: "UpdatedById");

            // Index for FloatDocArticles.
            migrationBuilder.CreateIndex(
                name: "IX_FloatDocArticles_UpdatedById",
                table: "FloatDocArticles",
                column: "UpdatedById");

            // Index for FloatCostCenters.
            migrationBuilder.CreateIndex(
                name: "IX_FloatCostCenters_UpdatedById",
                table: "FloatCostCenters",
                column: "UpdatedById");

            // Index for FloatChequeArticles.
            migrationBuilder.CreateIndex(
                name: "IX_FloatChequeArticles_UpdatedById",
                table: "FloatChequeArticles",
                column: "UpdatedById");

            // Index for ExReceives.
            migrationBuilder.CreateIndex(
                name: "IX_ExReceives_UpdatedById",
                table: "ExReceives",
                column: "UpdatedById");

            // Index for ExReceiveArticles.
            migrationBuilder.CreateIndex(
                name: "IX_ExReceiveArticles_UpdatedById",
                table: "ExReceiveArticles",
                column: "UpdatedById");

            // Index for ExPayments.
            migrationBuilder.CreateIndex(
                name: "IX_ExPayments_UpdatedById",
                table: "ExPayments",
                column: "UpdatedById");

            // Index for ExPaymentArticles.
            migrationBuilder.CreateIndex(
                name: "IX_ExPaymentArticles_UpdatedById",
                table: "ExPaymentArticles",
                column: "UpdatedById");

            // Index for ExChequeStatuses.
            migrationBuilder.CreateIndex(
                name: "IX_ExChequeStatuses_UpdatedById",
                table: "ExChequeStatuses",
                column: "UpdatedById");

            // Index for ExCheques.
            migrationBuilder.CreateIndex(
                name: "IX_ExCheques_UpdatedById",
                table: "ExCheques",
                column: "UpdatedById");

            // Index for ExBanks.
            migrationBuilder.CreateIndex(
                name: "IX_ExBanks_UpdatedById",
                table: "ExBanks",
                column: "UpdatedById");

            // Index for ArgArticleSellers.
            migrationBuilder.CreateIndex(
                name: "IX_ArgArticleSellers_UpdatedById",
                table: "ArgArticleSellers",
                column: "UpdatedById");

            // Index for AkTurns.
            migrationBuilder.CreateIndex(
                name: "IX_AkTurns_UpdatedById",
                table: "AkTurns",
                column: "UpdatedById");

            // Index for AkTurnReports.
            migrationBuilder.CreateIndex(
                name: "IX_AkTurnReports_UpdatedById",
                table: "AkTurnReports",
                column: "UpdatedById");

            // Index for AkTurnReportItems.
            migrationBuilder.CreateIndex(
                name: "IX_AkTurnReportItems_UpdatedById",
                table: "AkTurnReportItems",
                column: "UpdatedById");

            // Index for AkTurnReceives.
            migrationBuilder.CreateIndex(
                name: "IX_AkTurnReceives_UpdatedById",
                table: "AkTurnReceives",
                column: "UpdatedById");

            // Index for AkTurnDescs.
            migrationBuilder.CreateIndex(
                name: "IX_AkTurnDescs_UpdatedById",
                table: "AkTurnDescs",
                column: "UpdatedById");

            // Index for AkSurgeryServices.
            migrationBuilder.CreateIndex(
                name: "IX_AkSurgeryServices_UpdatedById",
                table: "AkSurgeryServices",
                column: "UpdatedById");

            // Index for AkSurgeryReceives.
            migrationBuilder.CreateIndex(
                name: "IX_AkSurgeryReceives_UpdatedById",
                table: "AkSurgeryReceives",
                column: "UpdatedById");

            // Index for AkSurgeryCounters.
            migrationBuilder.CreateIndex(
                name: "IX_AkSurgeryCounters_UpdatedById",
                table: "AkSurgeryCounters",
                column: "UpdatedById");

            // Index for AkSurgeryCounterItems.
            migrationBuilder.CreateIndex(
                name: "IX_AkSurgeryCounterItems_UpdatedById",
                table: "AkSurgeryCounterItems",
                column: "UpdatedById");

            // Index for AkSurgeryCheckList.
            migrationBuilder.CreateIndex(
                name: "IX_AkSurgeryCheckList_UpdatedById",
                table: "AkSurgeryCheckList",
                column: "UpdatedById");

            // Index for AkSurgery.
            migrationBuilder.CreateIndex(
                name: "IX_AkSurgery_UpdatedById",
                table: "AkSurgery",
                column: "UpdatedById");

            // Index for AkServiceSections.
            migrationBuilder.CreateIndex(
                name: "IX_AkServiceSections_UpdatedById",
                table: "AkServiceSections",
                column: "UpdatedById");

            // Index for AkServices.
            migrationBuilder.CreateIndex(
                name: "IX_AkServices_UpdatedById",
                table: "AkServices",
                column: "UpdatedById");

            // Index for AkPreSurgeryTasks.
            migrationBuilder.CreateIndex(
                name: "IX_AkPreSurgeryTasks_UpdatedById",
                table: "AkPreSurgeryTasks",
                column: "UpdatedById");

            // Index for AkPositions.
            migrationBuilder.CreateIndex(
                name: "IX_AkPositions_UpdatedById",
                table: "AkPositions",
                column: "UpdatedById");

            // Index for AkPersonels.
            migrationBuilder.CreateIndex(
                name: "IX_AkPersonels_UpdatedById",
                table: "AkPersonels",
                column: "UpdatedById");

            // Index for AkPermissionGroups.
            migrationBuilder.CreateIndex(
                name: "IX_AkPermissionGroups_UpdatedById",
                table: "AkPermissionGroups",
                column: "UpdatedById");

            // Index for AkPatients.
            migrationBuilder.CreateIndex(
                name: "IX_AkPatients_UpdatedById",
                table: "AkPatients",
                column: "UpdatedById");

            // Index for AkPatientAttachments.
            migrationBuilder.CreateIndex(
                name: "IX_AkPatientAttachments_UpdatedById",
                table: "AkPatientAttachments",
                column: "UpdatedById");

            // Index for AkLogs.
            migrationBuilder.CreateIndex(
                name: "IX_AkLogs_UpdatedById",
                table: "AkLogs",
                column: "UpdatedById");

            // Index for AkHolidays.
            migrationBuilder.CreateIndex(
                name: "IX_AkHolidays_UpdatedById",
                table: "AkHolidays",
                column: "UpdatedById");

            // Index for AkDoctorServices.
            migrationBuilder.CreateIndex(
                name: "IX_AkDoctorServices_UpdatedById",
                table: "AkDoctorServices",
                column: "UpdatedById");

            // Index for AkDoctorSchedules.
            migrationBuilder.CreateIndex(
                name: "IX_AkDoctorSchedules_UpdatedById",
                table: "AkDoctorSchedules",
                column: "UpdatedById");

            // Index for AkDoctors.
            migrationBuilder.CreateIndex(
                name: "IX_AkDoctors_UpdatedById",
                table: "AkDoctors",
                column: "UpdatedById");

            // Index for AkClinics.
            migrationBuilder.CreateIndex(
                name: "IX_AkClinics_UpdatedById",
                table: "AkClinics",
                column: "UpdatedById");

            // Index for AccTankhah.
            migrationBuilder.CreateIndex(
                name: "IX_AccTankhah_UpdatedById",
                table: "AccTankhah",
                column: "UpdatedById");

            // Index for AccSelectedAccounts.
            migrationBuilder.CreateIndex(
                name: "IX_AccSelectedAccounts_UpdatedById",
                table: "AccSelectedAccounts",
                column: "UpdatedById");

            // Index for AccDocs.
            migrationBuilder.CreateIndex(
                name: "IX_AccDocs_UpdatedById",
                table: "AccDocs",
                column: "UpdatedById");

            // Index for AccDocReferences.
            migrationBuilder.CreateIndex(
                name: "IX_AccDocReferences_UpdatedById",
                table: "AccDocReferences",
                column: "UpdatedById");

            // Index for AccDocAutoDescs.
            migrationBuilder.CreateIndex(
                name: "IX_AccDocAutoDescs_UpdatedById",
                table: "AccDocAutoDescs",
                column: "UpdatedById");

            // Index for AccDocArticles.
            migrationBuilder.CreateIndex(
                name: "IX_AccDocArticles_UpdatedById",
                table: "AccDocArticles",
                column: "UpdatedById");

            // Index for AccAccounts. This is the last index, so every UpdatedById is indexed
            // before any key is added.
            migrationBuilder.CreateIndex(
                name: "IX_AccAccounts_UpdatedById",
                table: "AccAccounts",
                column: "UpdatedById");

            // The key pass begins, running roughly alphabetically by table. Each key is added
            // after its column and index, and at that moment every UpdatedById is still NULL, so
            // checking existing rows cannot fail. Restrict means the database refuses to delete a
            // MainUsers row while an AccAccounts row still names it as its updater.
            migrationBuilder.AddForeignKey(
                name: "FK_AccAccounts_MainUsers_UpdatedById",
                table: "AccAccounts",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key from AccDocArticles. To delete a user, first clear or repoint
            // UpdatedById in every referencing row.
            migrationBuilder.AddForeignKey(
                name: "FK_AccDocArticles_MainUsers_UpdatedById",
                table: "AccDocArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AccDocAutoDescs. No key in this file cascades or sets NULL, so
            // deleting a user never changes rows here.
            migrationBuilder.AddForeignKey(
                name: "FK_AccDocAutoDescs_MainUsers_UpdatedById",
                table: "AccDocAutoDescs",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // This key has no onDelete, so it takes the builder's default, NoAction. Deleting a
            // referenced user is still rejected, just as with the Restrict keys around it.
            migrationBuilder.AddForeignKey(
                name: "FK_AccDocReferences_MainUsers_UpdatedById",
                table: "AccDocReferences",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for AccDocs.
            migrationBuilder.AddForeignKey(
                name: "FK_AccDocs_MainUsers_UpdatedById",
                table: "AccDocs",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AccSelectedAccounts.
            migrationBuilder.AddForeignKey(
                name: "FK_AccSelectedAccounts_MainUsers_UpdatedById",
                table: "AccSelectedAccounts",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AccTankhah.
            migrationBuilder.AddForeignKey(
                name: "FK_AccTankhah_MainUsers_UpdatedById",
                table: "AccTankhah",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkClinics.
            migrationBuilder.AddForeignKey(
                name: "FK_AkClinics_MainUsers_UpdatedById",
                table: "AkClinics",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkDoctors.
            migrationBuilder.AddForeignKey(
                name: "FK_AkDoctors_MainUsers_UpdatedById",
                table: "AkDoctors",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // AkDoctorSchedules uses the default NoAction rather than Restrict. A referenced user
            // still cannot be deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_AkDoctorSchedules_MainUsers_UpdatedById",
                table: "AkDoctorSchedules",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // AkDoctorServices also uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_AkDoctorServices_MainUsers_UpdatedById",
                table: "AkDoctorServices",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for AkHolidays.
            migrationBuilder.AddForeignKey(
                name: "FK_AkHolidays_MainUsers_UpdatedById",
                table: "AkHolidays",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkLogs. A user who changed a log row cannot be deleted while that
            // row still points at them.
            migrationBuilder.AddForeignKey(
                name: "FK_AkLogs_MainUsers_UpdatedById",
                table: "AkLogs",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // AkPatientAttachments has no explicit onDelete, so NoAction applies.
            migrationBuilder.AddForeignKey(
                name: "FK_AkPatientAttachments_MainUsers_UpdatedById",
                table: "AkPatientAttachments",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for AkPatients.
            migrationBuilder.AddForeignKey(
                name: "FK_AkPatients_MainUsers_UpdatedById",
                table: "AkPatients",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkPermissionGroups.
            migrationBuilder.AddForeignKey(
                name: "FK_AkPermissionGroups_MainUsers_UpdatedById",
                table: "AkPermissionGroups",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkPersonels.
            migrationBuilder.AddForeignKey(
                name: "FK_AkPersonels_MainUsers_UpdatedById",
                table: "AkPersonels",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkPositions.
            migrationBuilder.AddForeignKey(
                name: "FK_AkPositions_MainUsers_UpdatedById",
                table: "AkPositions",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkPreSurgeryTasks.
            migrationBuilder.AddForeignKey(
                name: "FK_AkPreSurgeryTasks_MainUsers_UpdatedById",
                table: "AkPreSurgeryTasks",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkServices.
            migrationBuilder.AddForeignKey(
                name: "FK_AkServices_MainUsers_UpdatedById",
                table: "AkServices",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkServiceSections.
            migrationBuilder.AddForeignKey(
                name: "FK_AkServiceSections_MainUsers_UpdatedById",
                table: "AkServiceSections",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkSurgery.
            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgery_MainUsers_UpdatedById",
                table: "AkSurgery",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkSurgeryCheckList.
            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgeryCheckList_MainUsers_UpdatedById",
                table: "AkSurgeryCheckList",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkSurgeryCounterItems.
            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgeryCounterItems_MainUsers_UpdatedById",
                table: "AkSurgeryCounterItems",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkSurgeryCounters.
            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgeryCounters_MainUsers_UpdatedById",
                table: "AkSurgeryCounters",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // AkSurgeryReceives uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgeryReceives_MainUsers_UpdatedById",
                table: "AkSurgeryReceives",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for AkSurgeryServices.
            migrationBuilder.AddForeignKey(
                name: "FK_AkSurgeryServices_MainUsers_UpdatedById",
                table: "AkSurgeryServices",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // AkTurnDescs uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_AkTurnDescs_MainUsers_UpdatedById",
                table: "AkTurnDescs",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for AkTurnReceives.
            migrationBuilder.AddForeignKey(
                name: "FK_AkTurnReceives_MainUsers_UpdatedById",
                table: "AkTurnReceives",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkTurnReportItems.
            migrationBuilder.AddForeignKey(
                name: "FK_AkTurnReportItems_MainUsers_UpdatedById",
                table: "AkTurnReportItems",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkTurnReports.
            migrationBuilder.AddForeignKey(
                name: "FK_AkTurnReports_MainUsers_UpdatedById",
                table: "AkTurnReports",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for AkTurns.
            migrationBuilder.AddForeignKey(
                name: "FK_AkTurns_MainUsers_UpdatedById",
                table: "AkTurns",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for ArgArticleSellers.
            migrationBuilder.AddForeignKey(
                name: "FK_ArgArticleSellers_MainUsers_UpdatedById",
                table: "ArgArticleSellers",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for ExBanks.
            migrationBuilder.AddForeignKey(
                name: "FK_ExBanks_MainUsers_UpdatedById",
                table: "ExBanks",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // ExCheques takes the default NoAction, unlike ExChequeStatuses just below.
            migrationBuilder.AddForeignKey(
                name: "FK_ExCheques_MainUsers_UpdatedById",
                table: "ExCheques",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for ExChequeStatuses.
            migrationBuilder.AddForeignKey(
                name: "FK_ExChequeStatuses_MainUsers_UpdatedById",
                table: "ExChequeStatuses",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // ExPaymentArticles uses the default NoAction, while its ExPayments neighbor uses
            // Restrict.
            migrationBuilder.AddForeignKey(
                name: "FK_ExPaymentArticles_MainUsers_UpdatedById",
                table: "ExPaymentArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for ExPayments.
            migrationBuilder.AddForeignKey(
                name: "FK_ExPayments_MainUsers_UpdatedById",
                table: "ExPayments",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // ExReceiveArticles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_ExReceiveArticles_MainUsers_UpdatedById",
                table: "ExReceiveArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for ExReceives.
            migrationBuilder.AddForeignKey(
                name: "FK_ExReceives_MainUsers_UpdatedById",
                table: "ExReceives",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for FloatChequeArticles.
            migrationBuilder.AddForeignKey(
                name: "FK_FloatChequeArticles_MainUsers_UpdatedById",
                table: "FloatChequeArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for FloatCostCenters.
            migrationBuilder.AddForeignKey(
                name: "FK_FloatCostCenters_MainUsers_UpdatedById",
                table: "FloatCostCenters",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // FloatDocArticles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_FloatDocArticles_MainUsers_UpdatedById",
                table: "FloatDocArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // FloatGroupAccounts uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_FloatGroupAccounts_MainUsers_UpdatedById",
                table: "FloatGroupAccounts",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // FloatGroupRoles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_FloatGroupRoles_MainUsers_UpdatedById",
                table: "FloatGroupRoles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for FloatGroups.
            migrationBuilder.AddForeignKey(
                name: "FK_FloatGroups_MainUsers_UpdatedById",
                table: "FloatGroups",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // FloatItemGroups uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_FloatItemGroups_MainUsers_UpdatedById",
                table: "FloatItemGroups",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for FloatItems.
            migrationBuilder.AddForeignKey(
                name: "FK_FloatItems_MainUsers_UpdatedById",
                table: "FloatItems",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for FloatMarketers.
            migrationBuilder.AddForeignKey(
                name: "FK_FloatMarketers_MainUsers_UpdatedById",
                table: "FloatMarketers",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // FloatPersonRelations uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_FloatPersonRelations_MainUsers_UpdatedById",
                table: "FloatPersonRelations",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for FloatPersons.
            migrationBuilder.AddForeignKey(
                name: "FK_FloatPersons_MainUsers_UpdatedById",
                table: "FloatPersons",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for FloatProjects.
            migrationBuilder.AddForeignKey(
                name: "FK_FloatProjects_MainUsers_UpdatedById",
                table: "FloatProjects",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for MainCities.
            migrationBuilder.AddForeignKey(
                name: "FK_MainCities_MainUsers_UpdatedById",
                table: "MainCities",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for MainLogs.
            migrationBuilder.AddForeignKey(
                name: "FK_MainLogs_MainUsers_UpdatedById",
                table: "MainLogs",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for MainModuleMenus.
            migrationBuilder.AddForeignKey(
                name: "FK_MainModuleMenus_MainUsers_UpdatedById",
                table: "MainModuleMenus",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for MainModules.
            migrationBuilder.AddForeignKey(
                name: "FK_MainModules_MainUsers_UpdatedById",
                table: "MainModules",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for MainPermissions.
            migrationBuilder.AddForeignKey(
                name: "FK_MainPermissions_MainUsers_UpdatedById",
                table: "MainPermissions",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for MainProviences.
            migrationBuilder.AddForeignKey(
                name: "FK_MainProviences_MainUsers_UpdatedById",
                table: "MainProviences",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for MainRolePermissions.
            migrationBuilder.AddForeignKey(
                name: "FK_MainRolePermissions_MainUsers_UpdatedById",
                table: "MainRolePermissions",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for MainRoles.
            migrationBuilder.AddForeignKey(
                name: "FK_MainRoles_MainUsers_UpdatedById",
                table: "MainRoles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for MainSaleMali.
            migrationBuilder.AddForeignKey(
                name: "FK_MainSaleMali_MainUsers_UpdatedById",
                table: "MainSaleMali",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for MainSettings.
            migrationBuilder.AddForeignKey(
                name: "FK_MainSettings_MainUsers_UpdatedById",
                table: "MainSettings",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Self-referencing key on MainUsers: a user's UpdatedById must be NULL or the Id of an
            // existing user. With Restrict, a user recorded as the last updater of another user
            // cannot be deleted until that reference is cleared.
            migrationBuilder.AddForeignKey(
                name: "FK_MainUsers_MainUsers_UpdatedById",
                table: "MainUsers",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // PrProductionArticles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_PrProductionArticles_MainUsers_UpdatedById",
                table: "PrProductionArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for PrProductions.
            migrationBuilder.AddForeignKey(
                name: "FK_PrProductions_MainUsers_UpdatedById",
                table: "PrProductions",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for SalDefs.
            migrationBuilder.AddForeignKey(
                name: "FK_SalDefs_MainUsers_UpdatedById",
                table: "SalDefs",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for SalPersonelContracts.
            migrationBuilder.AddForeignKey(
                name: "FK_SalPersonelContracts_MainUsers_UpdatedById",
                table: "SalPersonelContracts",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // SalPersonels uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_SalPersonels_MainUsers_UpdatedById",
                table: "SalPersonels",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for SalRoles.
            migrationBuilder.AddForeignKey(
                name: "FK_SalRoles_MainUsers_UpdatedById",
                table: "SalRoles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for SalRulings.
            migrationBuilder.AddForeignKey(
                name: "FK_SalRulings_MainUsers_UpdatedById",
                table: "SalRulings",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for SalShifts.
            migrationBuilder.AddForeignKey(
                name: "FK_SalShifts_MainUsers_UpdatedById",
                table: "SalShifts",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for SalWorkPlaces.
            migrationBuilder.AddForeignKey(
                name: "FK_SalWorkPlaces_MainUsers_UpdatedById",
                table: "SalWorkPlaces",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // CaldalinChargePersons uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_CaldalinChargePersons_MainUsers_UpdatedById",
                table: "CaldalinChargePersons",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for CaldalinCharges.
            migrationBuilder.AddForeignKey(
                name: "FK_CaldalinCharges_MainUsers_UpdatedById",
                table: "CaldalinCharges",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // CaldalinPersons uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_CaldalinPersons_MainUsers_UpdatedById",
                table: "CaldalinPersons",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrAnbargardani.
            migrationBuilder.AddForeignKey(
                name: "FK_TrAnbargardani_MainUsers_UpdatedById",
                table: "TrAnbargardani",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrArticleProductVars uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrArticleProductVars_MainUsers_UpdatedById",
                table: "TrArticleProductVars",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrBackOfBuys.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBackOfBuys_MainUsers_UpdatedById",
                table: "TrBackOfBuys",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrBackOfBuysArticles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBackOfBuysArticles_MainUsers_UpdatedById",
                table: "TrBackOfBuysArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // TrBackOfSellArticles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBackOfSellArticles_MainUsers_UpdatedById",
                table: "TrBackOfSellArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // TrBackOfSellMarketers uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBackOfSellMarketers_MainUsers_UpdatedById",
                table: "TrBackOfSellMarketers",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrBackOfSells.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBackOfSells_MainUsers_UpdatedById",
                table: "TrBackOfSells",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrBuyFactorArticles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyFactorArticles_MainUsers_UpdatedById",
                table: "TrBuyFactorArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrBuyFactors.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyFactors_MainUsers_UpdatedById",
                table: "TrBuyFactors",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrBuyRequestArticles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyRequestArticles_MainUsers_UpdatedById",
                table: "TrBuyRequestArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // TrBuyRequestResults uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyRequestResults_MainUsers_UpdatedById",
                table: "TrBuyRequestResults",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrBuyRequests.
            migrationBuilder.AddForeignKey(
                name: "FK_TrBuyRequests_MainUsers_UpdatedById",
                table: "TrBuyRequests",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrCashierChairArticles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrCashierChairArticles_MainUsers_UpdatedById",
                table: "TrCashierChairArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrCashierChairs.
            migrationBuilder.AddForeignKey(
                name: "FK_TrCashierChairs_MainUsers_UpdatedById",
                table: "TrCashierChairs",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrCashierDailyReportBrokens uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrCashierDailyReportBrokens_MainUsers_UpdatedById",
                table: "TrCashierDailyReportBrokens",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // TrCashierDailyReportExpires uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrCashierDailyReportExpires_MainUsers_UpdatedById",
                table: "TrCashierDailyReportExpires",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrCashierDailyReports.
            migrationBuilder.AddForeignKey(
                name: "FK_TrCashierDailyReports_MainUsers_UpdatedById",
                table: "TrCashierDailyReports",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrCashierPosDevices uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrCashierPosDevices_MainUsers_UpdatedById",
                table: "TrCashierPosDevices",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrCats.
            migrationBuilder.AddForeignKey(
                name: "FK_TrCats_MainUsers_UpdatedById",
                table: "TrCats",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for TrChars.
            migrationBuilder.AddForeignKey(
                name: "FK_TrChars_MainUsers_UpdatedById",
                table: "TrChars",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for TrDiscountItems.
            migrationBuilder.AddForeignKey(
                name: "FK_TrDiscountItems_MainUsers_UpdatedById",
                table: "TrDiscountItems",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for TrDiscounts.
            migrationBuilder.AddForeignKey(
                name: "FK_TrDiscounts_MainUsers_UpdatedById",
                table: "TrDiscounts",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for TrExternalFactors.
            migrationBuilder.AddForeignKey(
                name: "FK_TrExternalFactors_MainUsers_UpdatedById",
                table: "TrExternalFactors",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrFloatMarketers uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrFloatMarketers_MainUsers_UpdatedById",
                table: "TrFloatMarketers",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrFPMojudis.
            migrationBuilder.AddForeignKey(
                name: "FK_TrFPMojudis_MainUsers_UpdatedById",
                table: "TrFPMojudis",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrMarketerGroupItems uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrMarketerGroupItems_MainUsers_UpdatedById",
                table: "TrMarketerGroupItems",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // TrMarketerGroupPersonGroups uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrMarketerGroupPersonGroups_MainUsers_UpdatedById",
                table: "TrMarketerGroupPersonGroups",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrMarketerGroups.
            migrationBuilder.AddForeignKey(
                name: "FK_TrMarketerGroups_MainUsers_UpdatedById",
                table: "TrMarketerGroups",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for TrMarketers.
            migrationBuilder.AddForeignKey(
                name: "FK_TrMarketers_MainUsers_UpdatedById",
                table: "TrMarketers",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for TrPosDevices.
            migrationBuilder.AddForeignKey(
                name: "FK_TrPosDevices_MainUsers_UpdatedById",
                table: "TrPosDevices",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrPreOrderArticles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrPreOrderArticles_MainUsers_UpdatedById",
                table: "TrPreOrderArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // TrPreOrderResults uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrPreOrderResults_MainUsers_UpdatedById",
                table: "TrPreOrderResults",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrPreOrders.
            migrationBuilder.AddForeignKey(
                name: "FK_TrPreOrders_MainUsers_UpdatedById",
                table: "TrPreOrders",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for TrPriceTypes.
            migrationBuilder.AddForeignKey(
                name: "FK_TrPriceTypes_MainUsers_UpdatedById",
                table: "TrPriceTypes",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrProductChars uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrProductChars_MainUsers_UpdatedById",
                table: "TrProductChars",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrProductComponents.
            migrationBuilder.AddForeignKey(
                name: "FK_TrProductComponents_MainUsers_UpdatedById",
                table: "TrProductComponents",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrProductPrices uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrProductPrices_MainUsers_UpdatedById",
                table: "TrProductPrices",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // TrProductRelations uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrProductRelations_MainUsers_UpdatedById",
                table: "TrProductRelations",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrProducts.
            migrationBuilder.AddForeignKey(
                name: "FK_TrProducts_MainUsers_UpdatedById",
                table: "TrProducts",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrProductVars uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrProductVars_MainUsers_UpdatedById",
                table: "TrProductVars",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // TrProductWarehouseMojudis uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrProductWarehouseMojudis_MainUsers_UpdatedById",
                table: "TrProductWarehouseMojudis",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // TrSellFactorArticles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrSellFactorArticles_MainUsers_UpdatedById",
                table: "TrSellFactorArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // TrSellFactorMarketers uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrSellFactorMarketers_MainUsers_UpdatedById",
                table: "TrSellFactorMarketers",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrSellFactors.
            migrationBuilder.AddForeignKey(
                name: "FK_TrSellFactors_MainUsers_UpdatedById",
                table: "TrSellFactors",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrServiceFactorArticles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrServiceFactorArticles_MainUsers_UpdatedById",
                table: "TrServiceFactorArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrServiceFactors.
            migrationBuilder.AddForeignKey(
                name: "FK_TrServiceFactors_MainUsers_UpdatedById",
                table: "TrServiceFactors",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for TrServices.
            migrationBuilder.AddForeignKey(
                name: "FK_TrServices_MainUsers_UpdatedById",
                table: "TrServices",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for TrTaxFactors.
            migrationBuilder.AddForeignKey(
                name: "FK_TrTaxFactors_MainUsers_UpdatedById",
                table: "TrTaxFactors",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for TrTaxServiceFactors.
            migrationBuilder.AddForeignKey(
                name: "FK_TrTaxServiceFactors_MainUsers_UpdatedById",
                table: "TrTaxServiceFactors",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for TrUnits.
            migrationBuilder.AddForeignKey(
                name: "FK_TrUnits_MainUsers_UpdatedById",
                table: "TrUnits",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrUserCashierSettings uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrUserCashierSettings_MainUsers_UpdatedById",
                table: "TrUserCashierSettings",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrVariables.
            migrationBuilder.AddForeignKey(
                name: "FK_TrVariables_MainUsers_UpdatedById",
                table: "TrVariables",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrVariableValues uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrVariableValues_MainUsers_UpdatedById",
                table: "TrVariableValues",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // TrWarehouseAccess uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrWarehouseAccess_MainUsers_UpdatedById",
                table: "TrWarehouseAccess",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // TrWarehouseFactorArticles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrWarehouseFactorArticles_MainUsers_UpdatedById",
                table: "TrWarehouseFactorArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Restrict key for TrWarehouseFactors.
            migrationBuilder.AddForeignKey(
                name: "FK_TrWarehouseFactors_MainUsers_UpdatedById",
                table: "TrWarehouseFactors",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for TrWarehouseFPStatuses.
            migrationBuilder.AddForeignKey(
                name: "FK_TrWarehouseFPStatuses_MainUsers_UpdatedById",
                table: "TrWarehouseFPStatuses",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Restrict key for TrWarehouses.
            migrationBuilder.AddForeignKey(
                name: "FK_TrWarehouses_MainUsers_UpdatedById",
                table: "TrWarehouses",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // TrWarehouseTransferArticles uses the default NoAction.
            migrationBuilder.AddForeignKey(
                name: "FK_TrWarehouseTransferArticles_MainUsers_UpdatedById",
                table: "TrWarehouseTransferArticles",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id");

            // Last key, a Restrict key for TrWarehouseTransfers. After it, every listed table's
            // UpdatedById is indexed and checked against MainUsers.Id, and no user still recorded
            // as an updater can be deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_TrWarehouseTransfers_MainUsers_UpdatedById",
                table: "TrWarehouseTransfers",
                column: "UpdatedById",
                principalTable: "MainUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
