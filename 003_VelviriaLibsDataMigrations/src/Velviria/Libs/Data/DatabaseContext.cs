/*
 * Defines the Entity Framework Core session for the application's tables and adds audit stamping
 * and delete rules around the base DbContext. Each DbSet property exposes one entity table for
 * queries and inserts. Both save overrides stamp creation or update times, and the update user, on
 * tracked EntityDef entities before handing off to the base save. OnModelCreating first applies
 * the IsDeleted filter, then gives every foreign key a delete behavior from a fixed list of
 * dependent types, then overrides particular relationships. Because later model calls win, that
 * order decides the delete behavior each relationship ends up with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Velviria.Models.Entities;
using Velviria.Libs.Data.Extensions;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;
using Velviria.Models.Base;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Org.Entities;
using Velviria.Models.Enums;

namespace Velviria.Libs.Data
{
    public class DatabaseContext : DbContext
    {
        /// <summary>
        /// Adds nothing to the base configuration, so the provider and connection come only from
        /// the options passed to the constructor.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            base.OnConfiguring(optionsBuilder);
        }
        
        /// <summary>
        /// Takes the non-generic DbContextOptions, so whatever options object the host builds is
        /// passed straight to the base context.
        /// </summary>
        public DatabaseContext(DbContextOptions options) : base(options) { }

        #region Main

        ///<summary>
        ///<fa>fa-user-circled</fa> جدول کاربران
        ///</summary>
        public DbSet<MainUsers> MainUsers { get; set; }

        ///<summary>
        ///<fa>fa-rnd7</fa> جدول سال مالی
        ///</summary>
        public DbSet<MainSaleMali> MainSaleMali { get; set; }

        ///<summary>
        ///<fa>fa-cube</fa> جدول ماژول ها
        ///</summary>
        public DbSet<MainModules> MainModules { get; set; }
        ///<summary>
        ///<fa>fa-server</fa> جدول لیست منوها
        ///</summary>
        public DbSet<MainModuleMenus> MainModuleMenus { get; set; }
        ///<summary>
        ///<fa>fa-undo</fa> جدول رکوردهای ویرایش و حذف 
        ///</summary>
        public DbSet<MainLogs> MainLogs { get; set; }
        ///<summary>
        ///<fa>fa-cog-a</fa> جدول تنظیمات کلی
        ///</summary>
        public DbSet<MainSettings> MainSettings { get; set; }
        ///<summary>
        ///<fa>fa-book</fa> جدول حساب ها
        ///</summary>
        public DbSet<AccAccounts> AccAccounts { get; set; }
        ///<summary>
        ///<fa>fa-reply-all fa-rotate-180</fa> جدول اسناد حسابداری
        ///</summary>
        public DbSet<AccDocArticles> AccDocArticles { get; set; }
        ///<summary>
        ///<fa>fa-calculator</fa> جدول سرفصل های سند حسابداری
        ///</summary>
        public DbSet<AccDocs> AccDocs { get; set; }
        /// <summary>
        /// AccTankhahPaymentMethods is not in the cascade list in OnModelCreating, so its foreign
        /// keys get Restrict on delete.
        /// </summary>
        public DbSet<AccTankhahPaymentMethods> AccTankhahPaymentMethods { get; set; }
        /// <summary>
        /// AccTankhahPaymentMethodFloats is in the cascade list, so its required foreign keys
        /// cascade on delete and its optional ones get NoAction.
        /// </summary>
        public DbSet<AccTankhahPaymentMethodFloats> AccTankhahPaymentMethodFloats { get; set; }

        #endregion

        #region Float

        ///<summary>
        ///<fa>fa-sitemap</fa> جدول گروه شناور
        ///</summary>
        public DbSet<FloatGroups> FloatGroups { get; set; }
        ///<summary>
        ///<fa>fa-list-ol</fa> جدول درخت حسابداری گروه شناور
        ///</summary>
        public DbSet<FloatGroupRoles> FloatGroupRoles { get; set; }

        ///<summary>
        ///<fa>fa-credit-card</fa> جدول تنخواه گردان
        ///</summary>
        public DbSet<AccTankhah> AccTankhah { get; set; }
        ///<summary>
        ///<fa>fa-wikipedia-w</fa> جدول ربط حساب های گروه شناور
        ///</summary>
        public DbSet<FloatGroupAccounts> FloatGroupAccounts { get; set; }
        ///<summary>
        ///<fa>fa-object-group</fa> جدول ربط شناور ها 
        ///</summary>
        public DbSet<FloatItemGroups> FloatItemGroups { get; set; }
        ///<summary>
        ///<fa>fa-check</fa> جدول شناور ها 
        ///</summary>
        public DbSet<FloatItems> FloatItems { get; set; }
        ///<summary>
        ///<fa>fa-user-circle</fa> جدول اشخاص 
        ///</summary>
        public DbSet<FloatPersons> FloatPersons { get; set; }
        ///<summary>
        ///<fa>fa-hospital-multiple</fa> جدول سرفصل های چندگانه قطعی اسناد
        ///</summary>
        public DbSet<FloatDocArticles> FloatDocArticles { get; set; }
        ///<summary>
        ///<fa>fa-sitemap</fa> جدول شرح های از پیش تعریف شده
        ///</summary>
        public DbSet<AccDocAutoDescs> AccDocAutoDescs { get; set; }
        ///<summary>
        ///<fa>fa-bullseye</fa> جدول مراکز هزینه
        ///</summary>
        public DbSet<FloatCostCenters> FloatCostCenters { get; set; }
        ///<summary>
        ///<fa>fa-handshake-o</fa> جدول بازاریاب/فروشنده
        ///</summary>
        public DbSet<FloatMarketers> FloatMarketers { get; set; }
        ///<summary>
        ///<fa>fa-desktop</fa> جدول پروژه
        ///</summary>
        public DbSet<FloatProjects> FloatProjects { get; set; }
        #endregion

        #region Warehouse

        ///<summary>
        ///<fa>fa-shopping-cart</fa> جدول انبار ها
        ///</summary>
        public DbSet<TrWarehouses> TrWarehouses { get; set; }
        ///<summary>
        ///<fa>fa-sort-alpha-asc</fa> جدول اطلاعات پورتالی(انبار، گروه و...)
        ///</summary>
        public DbSet<TrProducts> TrProducts { get; set; }
        ///<summary>
        ///<fa>fa-a</fa> جدول قیمت های کالا و خدمات
        ///</summary>
        public DbSet<TrProductPrices> TrProductPrices { get; set; }
        ///<summary>
        ///<fa>fa-tag</fa> جدول نوع قیمت
        ///</summary>
        public DbSet<TrPriceTypes> TrPriceTypes { get; set; }
        ///<summary>
        ///<fa>fa-fire-extinguisher</fa> جدول واحد کالا و خدمات
        ///</summary>
        public DbSet<TrUnits> TrUnits { get; set; }
        ///<summary>
        ///<fa>fa-sort-numeric-asc</fa> جدول تخفیف
        ///</summary>
        public DbSet<TrDiscounts> TrDiscounts { get; set; }
        ///<summary>
        ///<fa>fa-sort-numeric-desc</fa> جدول قلم های کالای حاضر در جدول تخفیف
        ///</summary>
        public DbSet<TrDiscountItems> TrDiscountItems { get; set; }
        ///<summary>
        ///<fa>fa-file-powerpoint-o</fa> جدول دسته بندی کالا
        ///</summary>
        public DbSet<TrCats> TrCats { get; set; }
        ///<summary>
        ///<fa>fa-z</fa> جدول حساب های انتخاب شده از جدول اسناد حساب
        ///</summary>
        public DbSet<AccSelectedAccounts> AccSelectedAccounts { get; set; }
        ///<summary>
        ///<fa>fa-cc-mastercard</fa> جدول فاکتورهای خرید
        ///</summary>
        public DbSet<TrBuyFactors> TrBuyFactors { get; set; }
        ///<summary>
        ///<fa>fa-cc-amex</fa> جدول ردیفهای فاکتور خرید
        ///</summary>
        public DbSet<TrBuyFactorArticles> TrBuyFactorArticles { get; set; }
        ///<summary>
        ///<fa>fa-archive</fa> جدول موجودی کالا/خدمت در انبارها
        ///</summary>
        public DbSet<TrFPMojudi> TrFPMojudis { get; set; }
        ///<summary>
        ///<fa>fa-briefcase</fa> جدول درخواست ها
        ///</summary>
        public DbSet<TrBuyRequests> TrBuyRequests { get; set; }
        ///<summary>
        ///<fa>fa-asl-interpreting</fa> جدول ردیف های درخواست
        ///</summary>
        public DbSet<TrBuyRequestArticles> TrBuyRequestArticles { get; set; }
        ///<summary>
        ///<fa>fa-file-text</fa> نتایج درخواست
        ///</summary>
        public DbSet<TrBuyRequestResults> TrBuyRequestResults { get; set; }
        ///<summary>
        ///<fa>fa-bomb</fa> جدول نقش ها
        ///</summary>
        public DbSet<MainRoles> MainRoles { get; set; }
        ///<summary>
        ///<fa>fa-envira</fa> جدول دسترسی های نقش های مختلف
        ///</summary>
        public DbSet<MainRolePermissions> MainRolePermissions { get; set; }
        ///<summary>
        ///<fa>fa-envira</fa> جدول دسترسی افراد
        ///</summary>
        public DbSet<MainPermissions> MainPermissions { get; set; }
        ///<summary>
        ///<fa>fa-envira</fa> جدول فاکتورهای فروش
        ///</summary>
        public DbSet<TrSellFactors> TrSellFactors { get; set; }
        ///<summary>
        ///<fa>fa-envira</fa> جدول ردیفهای فاکتور فروش
        ///</summary>
        public DbSet<TrSellFactorArticles> TrSellFactorArticles { get; set; }


        ///<summary>
        ///<fa>fa-archive</fa> جدول موجودی کالا/خدمت در انبارها
        ///</summary>
        public DbSet<TrProductWarehouseMojudi> TrProductWarehouseMojudis { get; set; }
        ///<summary>
        ///<fa>fa-archive</fa> جدول قطعات شامل درون فرمول
        ///</summary>
        public DbSet<TrProductComponents> TrProductComponents { get; set; }


        /// <summary>
        /// PrProduction is not in the cascade list, while PrProductionArticles and
        /// PrProductionCosts are, so their required links cascade on delete.
        /// </summary>
        public DbSet<PrProduction> PrProductions { get; set; }
        ///<summary>
        ///<fa>fa-envira</fa> ردیف های تولید
        ///</summary>
        public DbSet<PrProductionArticles> PrProductionArticles { get; set; }
        ///<summary>
        ///<fa>fa-envira</fa> هزینه های فرمول
        ///</summary>
        public DbSet<PrFormulaCosts> PrFormulaCosts { get; set; }
        ///<summary>
        ///<fa>fa-envira</fa> هزینه های تولید
        ///</summary>
        public DbSet<PrProductionCosts> PrProductionCosts { get; set; }

        ///<summary>
        ///<fa>fa-scissors</fa>
        ///جدول تنظیمات صندوق کاربران
        ///</summary>
        public DbSet<TrUserCashierSettings> TrUserCashierSettings { get; set; }

        ///<summary>
        ///<fa>fa-exchange</fa>
        ///جدول ارجاعات سند حسابداری
        ///</summary>
        public DbSet<AccDocReferences> AccDocReferences { get; set; }

        /// <summary>
        /// TrWarehouseFactors keys are restricted on delete, while TrWarehouseFactorArticles is in
        /// the cascade list.
        /// </summary>
        public DbSet<TrWarehouseFactors> TrWarehouseFactors { get; set; }
        public DbSet<TrWarehouseFactorArticles> TrWarehouseFactorArticles { get; set; }
        public DbSet<TrWarehouseFPStatuses> TrWarehouseFPStatuses { get; set; }
        /// <summary>
        /// Of the marketer group sets, TrMarketerGroupItems and TrMarketerGroupPersonGroups appear
        /// in the cascade list, but TrMarketerGroups and TrMarketers do not.
        /// </summary>
        public DbSet<TrMarketerGroups> TrMarketerGroups { get; set; }
        public DbSet<TrMarketerGroupItems> TrMarketerGroupItems { get; set; }
        public DbSet<TrMarketerGroupPersonGroups> TrMarketerGroupPersonGroups { get; set; }
        public DbSet<TrMarketers> TrMarketers { get; set; }
        public DbSet<TrSellFactorMarketers> TrSellFactorMarketers { get; set; }
        /// <summary>
        /// The daily report expiry and broken sets and TrCashierChairArticles are cascade-listed,
        /// but the report and chair headers are not.
        /// </summary>
        public DbSet<TrCashierDailyReports> TrCashierDailyReports { get; set; }
        public DbSet<TrCashierDailyReportExpires> TrCashierDailyReportExpires { get; set; }
        public DbSet<TrCashierDailyReportBrokens> TrCashierDailyReportBrokens { get; set; }
        public DbSet<TrCashierChairs> TrCashierChairs { get; set; }
        public DbSet<TrCashierChairArticles> TrCashierChairArticles { get; set; }

        public DbSet<TrFloatMarketers> TrFloatMarketers { get; set; }

        /// <summary>
        /// TrProductChars is cascade-listed, so required links from its rows cascade on delete,
        /// while TrChars keeps Restrict.
        /// </summary>
        public DbSet<TrProductChars> TrProductChars { get; set; }
        public DbSet<TrChars> TrChars { get; set; }
        public DbSet<TrAnbargardani> TrAnbargardani { get; set; }

        /// <summary>
        /// TrVariableValues, TrArticleProductVars and TrProductVars are cascade-listed, but
        /// TrVariables is not.
        /// </summary>
        public DbSet<TrVariables> TrVariables { get; set; }
        public DbSet<TrVariableValues> TrVariableValues { get; set; }
        public DbSet<TrArticleProductVars> TrArticleProductVars { get; set; }
        public DbSet<TrProductVars> TrProductVars { get; set; }

        public DbSet<TrSellServiceFactors> TrSellServiceFactors { get; set; }

        public DbSet<TrPubSellFactors> TrPubSellFactors { get; set; }
        #endregion

        #region Caldalin
        /// <summary>
        /// CaldalinPersons and CaldalinChargePersons are in the cascade list, but CaldalinCharges
        /// is not, so its own foreign keys get Restrict.
        /// </summary>
        public DbSet<CaldalinPersons> CaldalinPersons { get; set; }
        public DbSet<CaldalinCharge> CaldalinCharges { get; set; }
        public DbSet<CaldalinChargePersons> CaldalinChargePersons { get; set; }
        #endregion

        #region SolraTix
        /// <summary>
        /// Of the Ak sets, only the ones named in the cascade list get Cascade on their required
        /// keys, such as AkDoctorServices, AkDoctorSchedules, AkTurnDescs and AkDoctorCapacity.
        /// AkTurns, AkTurnReports, AkSurgery and AkPersonels get extra relationship settings later
        /// in OnModelCreating.
        /// </summary>
        public DbSet<AkClinics> AkClinics { get; set; }
        public DbSet<AkDoctors> AkDoctors { get; set; }
        public DbSet<AkDoctorCapacity> AkDoctorCapacities { get; set; }
        public DbSet<AkDoctorSchedules> AkDoctorSchedules { get; set; }
        public DbSet<AkDoctorServices> AkDoctorServices { get; set; }
        public DbSet<AkPatients> AkPatients { get; set; }
        public DbSet<AkPermissionGroups> AkPermissionGroups { get; set; }
        public DbSet<AkPersonels> AkPersonels { get; set; }
        public DbSet<AkPositions> AkPositions { get; set; }
        public DbSet<AkServices> AkServices { get; set; }
        public DbSet<AkServiceSections> AkServiceSections { get; set; }
        public DbSet<AkPatientAttachments> AkPatientAttachments { get; set; }
        public DbSet<AkTurnDescs> AkTurnDescs { get; set; }
        /// <summary>
        /// Two foreign keys on AkTurns, CounterId and RefSurgeryId, are set to NoAction explicitly
        /// further down.
        /// </summary>
        public DbSet<AkTurns> AkTurns { get; set; }
        public DbSet<AkHolidays> AkHolidays { get; set; }
        public DbSet<AkLogs> AkLogs { get; set; }
        public DbSet<AkTurnReports> AkTurnReports { get; set; }
        public DbSet<AkTurnReportItems> AkTurnReportItems { get; set; }
        public DbSet<AkSurgery> AkSurgery { get; set; }
        public DbSet<AkSurgeryReceives> AkSurgeryReceives { get; set; }
        public DbSet<AkSurgeryServices> AkSurgeryServices { get; set; }
        public DbSet<AkSurgeryCounters> AkSurgeryCounters { get; set; }
        public DbSet<AkSurgeryCounterItems> AkSurgeryCounterItems { get; set; }
        public DbSet<AkPreSurgeryTasks> AkPreSurgeryTasks { get; set; }
        public DbSet<AkPostupCheckList> AkPostupCheckLists { get; set; }
        public DbSet<AkSurgeryReport> AkSurgeryReports { get; set; }
        public DbSet<AkTurnServices> AkTurnServices { get; set; }
        public DbSet<AkServiceComponents> AkServiceComponents { get; set; }
        public DbSet<AkSkinTurnConsumes> AkSkinTurnConsumes { get; set; }
        /// <summary>
        /// TrWarehouseTransfers has two warehouse foreign keys, source and destination, and both
        /// are set to NoAction below. TrWarehouseTransferArticles is in the cascade list.
        /// </summary>
        public DbSet<TrWarehouseTransfers> TrWarehouseTransfers { get; set; }
        public DbSet<TrWarehouseTransferArticles> TrWarehouseTransferArticles { get; set; }

        /// <summary>
        /// Neither return header set is in the cascade list. Their article types
        /// TrBackOfBuysArticles and TrBackOfSellArticles are.
        /// </summary>
        public DbSet<TrBackOfBuys> TrBackOfBuys { get; set; }
        public DbSet<TrBackOfSells> TrBackOfSells { get; set; }
        public DbSet<TrPreOrders> TrPreOrders { get; set; }
        public DbSet<TrPreOrderArticles> TrPreOrderArticles { get; set; }
        public DbSet<TrPreOrderResults> TrPreOrderResults { get; set; }
        public DbSet<TrProductRelations> TrProductRelations { get; set; }

        /// <summary>
        /// ExReceiveArticles, ExPaymentArticles, ExCheques and ExCheckNotebookPages are in the
        /// cascade list. The account links of the receive and payment articles are overridden
        /// individually further down.
        /// </summary>
        public DbSet<FloatChequeArticles> FloatChequeArticles { get; set; }
        public DbSet<ExChequeStatuses> ExChequeStatuses { get; set; }
        public DbSet<ExCheques> ExCheques { get; set; }
        public DbSet<ExCheckNotebooks> ExCheckNotebooks { get; set; }
        public DbSet<ExCheckNotebookPages> ExCheckNotebookPages { get; set; }
        public DbSet<ExBanks> ExBanks { get; set; }
        public DbSet<ExReceiveArticles> ExReceiveArticles { get; set; }
        public DbSet<ExReceives> ExReceives { get; set; }
        public DbSet<ExPayments> ExPayments { get; set; }
        public DbSet<ExPaymentArticles> ExPaymentArticles { get; set; }

        /// <summary>
        /// TrWarehouseAccess is in the cascade list.
        /// </summary>
        public DbSet<TrWarehouseAccess> TrWarehouseAccess { get; set; }
        #endregion

        #region Sal
        public DbSet<MainProviences> MainProviences { get; set; }
        public DbSet<MainCities> MainCities { get; set; }
        public DbSet<SalDefs> SalDefs { get; set; }
        /// <summary>
        /// SalPersonels is the only Sal set in the cascade list.
        /// </summary>
        public DbSet<SalPersonels> SalPersonels { get; set; }
        public DbSet<SalRoles> SalRoles { get; set; }
        public DbSet<SalWorkPlaces> SalWorkPlaces { get; set; }
        public DbSet<SalShift> SalShifts { get; set; }
        public DbSet<SalPaySlips> SalPaySlips { get; set; }
        public DbSet<SalTaxRules> SalTaxRules { get; set; }
        public DbSet<SalWorkshops> SalWorkshops { get; set; }

        #region Service

        /// <summary>
        /// TrServiceFactorArticles is cascade-listed, and the other service sets are restricted.
        /// </summary>
        public DbSet<TrTaxServiceFactors> TrTaxServiceFactors { get; set; }
        public DbSet<TrServices> TrServices { get; set; }
        public DbSet<TrServiceFactorArticles> TrServiceFactorArticles { get; set; }
        public DbSet<TrServiceFactors> TrServiceFactors { get; set; }
        #endregion

        #region POS
        /// <summary>
        /// TrPosDevices is not in the cascade list. TrCashierPosDevices, which has no set here, is.
        /// </summary>
        public DbSet<TrPosDevices> TrPosDevices { get; set; }  
        #endregion
        #endregion

        #region ARG - EL

        #region ARG
        public DbSet<ArgArticleSellers> ArgArticleSellers { get; set; }

        public DbSet<ArgSettings> ArgSettings { get; set; }

        /// <summary>
        /// ArgonCommissions and ArgonCommissionFill are joined one-to-one further down, with the
        /// fill row holding CommissionId.
        /// </summary>
        public DbSet<ArgonCommissions> ArgonCommissions { get; set; }
        public DbSet<ArgonCommissionFill> ArgonCommissionFills { get; set; }

        public DbSet<ArgOffsets> ArgOffsets { get; set; }
        #endregion


        //fac
        public DbSet<FacFormulas> FacFormulas { get; set; }
        /// <summary>
        /// FacFormulaComponents, FacFormulaCosts, FacProductionComponents and FacProductionCosts
        /// are cascade-listed. FacProductions gets explicit NoAction links to its shift head and
        /// user.
        /// </summary>
        public DbSet<FacFormulaComponents> FacFormulaComponents { get; set; }
        public DbSet<FacFormulaCosts> FacFormulaCosts { get; set; }
        public DbSet<FacLines> FacLines { get; set; }
        public DbSet<FacProductions> FacProductions { get; set; }
        public DbSet<FacProductionComponents> FacProductionComponents { get; set; }
        public DbSet<FacProductionCosts> FacProductionCosts { get; set; }

        /// <summary>
        /// SmsSettings is not cascade-listed, so any foreign key it declares gets Restrict.
        /// </summary>
        public DbSet<SmsSettings> SmsSettings { get; set; }

        #region EL

        /// <summary>
        /// Five El types are in the cascade list: ElPersonGroupItem, ElServiceArticleDevices,
        /// ElServiceArticleProducts, ElServiceArticles and ElUndoneService. The rest are restricted
        /// on delete.
        /// </summary>
        public DbSet<ElPersonDevice> ElPersonDevices { get; set; }
        public DbSet<ElDeviceInsurance> ElDeviceInsurances { get; set; }
        public DbSet<ElContract> ElContracts { get; set; }
        public DbSet<ElPersonGroup> ElPersonGroups { get; set; }
        public DbSet<ElPersonGroupItem> ElPersonGroupItems { get; set; }
        public DbSet<ElServiceman> ElServicemen { get; set; }
        public DbSet<ElService> ElServices { get; set; }
        public DbSet<ElServiceArticles> ElServiceArticles { get; set; }
        public DbSet<ElServiceArticleDevices> ElServiceArticleDevices { get; set; }
        public DbSet<ElUndoneService> ElUndoneServices { get; set; }
        public DbSet<ElServiceArticleProducts> ElServiceArticleProducts { get; set; }
        public DbSet<ElServicePlan> ElServicePlans { get; set; }
        public DbSet<ElRepairReason> ElRepairReasons { get; set; }
        public DbSet<ElRepairUnit> ElRepairUnits { get; set; }
        public DbSet<ElRepair> ElRepairs { get; set; }
        #endregion
        #endregion

        /// <summary>
        /// Stamps audit fields before the base save writes anything. Calling the overloads that
        /// take acceptAllChangesOnSuccess skips this, since only this one and the CancellationToken
        /// async version are overridden.
        /// </summary>
        public override int SaveChanges()
        {
            // Entries() runs change detection first, so entities edited without notification are
            // already Modified here. Only EntityDef-derived entries that are being added or
            // modified pass the filter, so deleted and unchanged rows keep their audit fields.
            var entries = ChangeTracker
            .Entries()
            .Where(x => x.Entity is EntityDef && (x.State == EntityState.Added || x.State == EntityState.Modified));
            // The query is lazy and is evaluated as the loop runs. The loop only sets properties
            // and changes no entry state, so the filtered set stays the same throughout.
            foreach (var entry in entries)
            {
                // A modified row gets the current user's id and the local time from DateTime.Now.
                // An added row gets only CreatedAt, so no user id is written on insert here.
                if (entry.State == EntityState.Modified)
                {
                    ((EntityDef)entry.Entity).UpdatedById = ConstValues.User.Id;
                    ((EntityDef)entry.Entity).UpdatedAt = DateTime.Now;
                }
                else
                {
                    ((EntityDef)entry.Entity).CreatedAt = DateTime.Now;
                }
            }
            // The base save runs change detection again, so the stamped values are included in the
            // same UPDATE or INSERT.
            return base.SaveChanges();
        }

        /// <summary>
        /// Mirrors SaveChanges line for line, so any change to the stamping rules must be made in
        /// both methods.
        /// </summary>
        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            // Same filter as the synchronous path: EntityDef entries in the Added or Modified
            // state after change detection.
            var entries = ChangeTracker
            .Entries()
            .Where(x => x.Entity is EntityDef && (x.State == EntityState.Added || x.State == EntityState.Modified));
            foreach (var entry in entries)
            {
                // Modified entries get UpdatedById and UpdatedAt, and added entries get CreatedAt,
                // all set synchronously before the async save starts.
                if (entry.State == EntityState.Modified)
                {
                    ((EntityDef)entry.Entity).UpdatedById = ConstValues.User.Id;
                    ((EntityDef)entry.Entity).UpdatedAt = DateTime.Now;
                }
                else
                {
                    ((EntityDef)entry.Entity).CreatedAt = DateTime.Now;
                }
            }
            // The token is passed through, so cancellation applies only to the database write, not
            // to the stamping already done.
            return base.SaveChangesAsync(cancellationToken);
        }

        /// <summary>
        /// Order matters here: the filter and extension run first, then the blanket delete-behavior
        /// loop, then explicit relationship calls. Each later call overrides what the loop chose
        /// for the same foreign key.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            // The predicate is true only for entities whose IsDeleted is false. How it is attached
            // to each entity type is up to the ApplyGlobalFilters extension.
            modelBuilder.ApplyGlobalFilters<EntityDef>(a => !a.IsDeleted);
            // Any delete behavior this extension sets on existing foreign keys is overwritten by
            // the loop below, which assigns one to every foreign key in the model.
            modelBuilder.CascadeUpdaterUserId();

            // Dependent types whose foreign keys should cascade on delete. A type listed twice,
            // such as TrBackOfBuysArticles, has no extra effect, because the check is an Any
            // match. A type left off this list gets Restrict on every foreign key it declares.
            var cascadeEntityTypes = new List<Type>()
            {
                typeof(TrBuyFactorArticles),
                typeof(TrBuyRequestResults),
                typeof(TrSellFactorArticles),
                typeof(FloatItemGroups),
                typeof(FloatGroupAccounts),
                typeof(TrProductWarehouseMojudi),
                typeof(TrUserCashierSettings),
                typeof(FloatDocArticles),
                typeof(TrWarehouseFactorArticles),
                typeof(PrProductionArticles),
                typeof(TrWarehouseTransferArticles),
                typeof(AccDocReferences),
                typeof(ExReceiveArticles),
                typeof(ExPaymentArticles),
                typeof(ExCheques),
                typeof(TrPreOrderResults),
                typeof(FloatPersonRelations),
                typeof(TrPreOrderArticles),
                typeof(TrBuyRequestArticles),
                typeof(TrMarketerGroupPersonGroups),
                typeof(TrMarketerGroupItems),
                typeof(TrSellFactorMarketers),
                typeof(TrBackOfSellArticles),
                typeof(TrBackOfBuysArticles),
                typeof(TrCashierDailyReportBrokens),
                typeof(TrCashierDailyReportExpires),
                typeof(TrProductPrices),
                typeof(TrProductRelations),
                typeof(TrCashierChairArticles),
                typeof(TrWarehouseAccess),
                typeof(TrBackOfBuysArticles),
                typeof(TrFloatMarketers),
                typeof(TrBackOfSellMarketers),
                typeof(TrProductChars),
                typeof(SalPersonels),
                typeof(TrVariableValues),
                typeof(TrArticleProductVars),
                typeof(TrProductVars),
                typeof(CaldalinPersons),
                typeof(TrServiceFactorArticles),
                typeof(CaldalinChargePersons),
                typeof(AkDoctorServices),
                typeof(AkDoctorSchedules),
                typeof(AkTurnDescs),
                typeof(AkPatientAttachments),
                typeof(FloatGroupRoles),
                typeof(TrCashierPosDevices),
                typeof(AkSurgeryReceives),
                typeof(AkTurnServices),
                typeof(AkServiceComponents),
                typeof(AkSkinTurnConsumes),
                typeof(FacFormulaComponents),
                typeof(FacFormulaCosts),
                typeof(FacProductionComponents),
                typeof(FacProductionCosts),
                typeof(AkSurgeryServices),
                typeof(AkTurnReceives),
                typeof(AccTankhahPaymentMethodFloats),
                typeof(ElPersonGroupItem),
                typeof(ElServiceArticleDevices),
                typeof(ElServiceArticleProducts),
                typeof(ElServiceArticles),
                typeof(ElUndoneService),
                typeof(ExCheckNotebookPages),
                typeof(PrProductionCosts),
                typeof(AkDoctorCapacity)
            };
            // Visits each foreign key once, through the entity type that declares it, which is the
            // dependent side. Only foreign keys already in the model at this point are affected.
            // Relationships first created by later calls are not.
            foreach (var relationship in modelBuilder.Model.GetEntityTypes().SelectMany(e => e.GetForeignKeys()))
            {
                // Matches the CLR full name against the entity type name, which for ordinary
                // CLR-mapped types is that same full name. For example, a foreign key declared on
                // TrBuyFactorArticles matches its list entry.
                if (cascadeEntityTypes.Any(a => a.FullName == relationship.DeclaringEntityType.Name))
                {
                    // A required key on a listed type cascades. For example, deleting the
                    // principal of a required TrSellFactorArticles foreign key deletes those
                    // article rows.
                    relationship.DeleteBehavior = DeleteBehavior.Cascade;
                    // An optional key on a listed type gets NoAction instead, so its rows are left
                    // alone rather than deleted along with the principal.
                    if (!relationship.IsRequired)
                        relationship.DeleteBehavior = DeleteBehavior.NoAction;
                    // Skips the Restrict assignment below, which would otherwise replace the
                    // behavior just chosen.
                    continue;
                }
                // Every foreign key on an unlisted type gets Restrict, so deleting a principal
                // that still has such dependents is refused.
                relationship.DeleteBehavior = DeleteBehavior.Restrict;
            }


            #region Acc

            // Pins the article-to-merging-document link to MergingDocId with NoAction. Because
            // this comes after the loop, it replaces the loop's choice, even though AccDocArticles
            // is not listed.
            modelBuilder.Entity<AccDocArticles>().HasOne(a => a.MergingDoc).WithMany(a => a.MergingArticles).OnDelete(DeleteBehavior.NoAction).HasForeignKey(a => a.MergingDocId);
            // A self-reference on AccDocs: MergingDoc and MergedDocs are the two ends of the same
            // MergingDocId key, set to NoAction.
            modelBuilder.Entity<AccDocs>().HasOne(a => a.MergingDoc).WithMany(a => a.MergedDocs).OnDelete(DeleteBehavior.NoAction).HasForeignKey(a => a.MergingDocId);
            #endregion

            #region Warehouse
            // TrProductComponents points at a product twice. Naming each inverse collection keeps
            // the two links, ProductId and ComponentId, as separate relationships. The product
            // side stays Restrict.
            modelBuilder.Entity<TrProductComponents>().HasOne(a => a.Product).WithMany(a => a.ProductComponents).OnDelete(DeleteBehavior.Restrict).HasForeignKey(a => a.ProductId);
            // The component side gets NoAction rather than Restrict.
            modelBuilder.Entity<TrProductComponents>().HasOne(a => a.Component).WithMany(a => a.ComponentProducts).OnDelete(DeleteBehavior.NoAction).HasForeignKey(a => a.ComponentId);
            #endregion

            #region Solratix

            // Source and destination warehouse are two keys to the warehouse table, each paired
            // with its own collection and both set to NoAction.
            modelBuilder.Entity<TrWarehouseTransfers>().HasOne(a => a.SourceWarehouse).WithMany(a => a.SourceWarehouseTransfers).HasForeignKey(a => a.SourceWarehouseId).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<TrWarehouseTransfers>().HasOne(a => a.DestinationWarehouse).WithMany(a => a.DestinationWarehouseTransfers).HasForeignKey(a => a.DestinationWarehouseId).OnDelete(DeleteBehavior.NoAction);


            // Both account links of a receive article get NoAction. This overrides the Cascade the
            // loop gave them as a listed type whenever the keys were required.
            modelBuilder.Entity<ExReceiveArticles>().HasOne(a => a.FromAccount).WithMany(a => a.FromReceiveArticles).HasForeignKey(a => a.FromAccountId).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<ExReceiveArticles>().HasOne(a => a.ToAccount).WithMany(a => a.ToReceiveArticles).HasForeignKey(a => a.ToAccountId).OnDelete(DeleteBehavior.NoAction);
            // The UserUnit link on each listed article type is switched to NoAction. The article's
            // other required keys keep the loop's Cascade. The same applies to the lines that
            // follow.
            modelBuilder.Entity<TrSellFactorArticles>().HasOne(a => a.UserUnit).WithMany(a => a.SellFactorArticleUserUnits).HasForeignKey(a => a.UserUnitId).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<TrBuyFactorArticles>().HasOne(a => a.UserUnit).WithMany(a => a.BuyFactorArticleUserUnits).HasForeignKey(a => a.UserUnitId).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<TrBuyRequestArticles>().HasOne(a => a.UserUnit).WithMany(a => a.BuyReqFactorArticleUserUnits).HasForeignKey(a => a.UserUnitId).OnDelete(DeleteBehavior.NoAction);

            modelBuilder.Entity<TrPreOrderArticles>().HasOne(a => a.UserUnit).WithMany(a => a.PreOrderFactorArticleUserUnits).HasForeignKey(a => a.UserUnitId).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<TrWarehouseFactorArticles>().HasOne(a => a.UserUnit).WithMany(a => a.WarehouseFactorArticleUserUnits).HasForeignKey(a => a.UserUnitId).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<TrWarehouseTransferArticles>().HasOne(a => a.UserUnit).WithMany(a => a.TransferFactorArticleUserUnits).HasForeignKey(a => a.UserUnitId).OnDelete(DeleteBehavior.NoAction);
            // The payment article's FromAccountId is explicitly Cascade, so deleting that account
            // deletes its payment articles. ToAccountId below gets NoAction.
            modelBuilder.Entity<ExPaymentArticles>().HasOne(a => a.FromAccount).WithMany(a => a.FromPaymentArticles).HasForeignKey(a => a.FromAccountId).OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<ExPaymentArticles>().HasOne(a => a.ToAccount).WithMany(a => a.ToPaymentArticles).HasForeignKey(a => a.ToAccountId).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<TrBackOfBuysArticles>().HasOne(a => a.UserUnit).WithMany(a => a.BackOfBuysArticleUserUnits).HasForeignKey(a => a.UserUnitId).OnDelete(DeleteBehavior.NoAction);



            // Counter links on turns and turn reports, the personnel link on surgeries, and the
            // turn-to-surgery link all get NoAction instead of the loop's choice.
            modelBuilder.Entity<AkTurns>().HasOne(a => a.Counter).WithMany(a => a.TurnCounters).HasForeignKey(a => a.CounterId).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<AkTurnReports>().HasOne(a => a.Counter).WithMany(a => a.ReportCounters).HasForeignKey(a => a.CounterId).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<AkSurgery>().HasOne(a => a.Personel).WithMany(a => a.Surgeries).HasForeignKey(a => a.PersonelId).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<AkTurns>().HasOne(a => a.RefSurgery).WithMany(a => a.PostUps).HasForeignKey(a => a.RefSurgeryId).OnDelete(DeleteBehavior.NoAction);
            // The SurgeryAzmayesh collection has no inverse navigation and no named key property,
            // so EF Core uses a shadow foreign key, which is set to NoAction.
            modelBuilder.Entity<AkPersonels>().HasMany(a => a.SurgeryAzmayesh).WithOne().OnDelete(DeleteBehavior.NoAction);

            // WithMany() with no argument means the shift head and user types hold no collection
            // back to productions. Both links get NoAction.
            modelBuilder.Entity<FacProductions>().HasOne(a => a.ShiftHead).WithMany().HasForeignKey(a => a.ShiftHeadId).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<FacProductions>().HasOne(a => a.User).WithMany().HasForeignKey(a => a.UserId).OnDelete(DeleteBehavior.NoAction);

            modelBuilder.Entity<FacProductionComponents>().HasOne(a => a.Warehouse).WithMany(a => a.FacProductionComponents).HasForeignKey(a => a.WarehouseId).OnDelete(DeleteBehavior.NoAction);
            // The key property is mapped under the name InPorcessWarehouseId exactly as spelled,
            // separate from WarehouseId above.
            modelBuilder.Entity<FacProductionComponents>().HasOne(a => a.InProcessWarehouse).WithMany(a => a.FacProductionInProcessComponents).HasForeignKey(a => a.InPorcessWarehouseId).OnDelete(DeleteBehavior.NoAction);

            // Seller and buyer are two keys to the same person type, neither with an inverse
            // collection, and both set to NoAction.
            modelBuilder.Entity<ArgonCommissionFill>().HasOne(a => a.SellerPerson).WithMany().HasForeignKey(a => a.SellerPersonId).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<ArgonCommissionFill>().HasOne(a => a.BuyerPerson).WithMany().HasForeignKey(a => a.BuyerPersonId).OnDelete(DeleteBehavior.NoAction);

            // HasForeignKey with the ArgonCommissionFill type argument makes the fill the
            // dependent, holding CommissionId. This call sets no delete behavior of its own.
            modelBuilder.Entity<ArgonCommissions>().HasOne(a => a.Fill).WithOne(a => a.Commission).HasForeignKey<ArgonCommissionFill>(a => a.CommissionId);
            #endregion

            // Marks PersonId and FloatGroupId optional after the delete loop has run. The loop's
            // required-or-optional test therefore saw whatever requiredness these keys had before
            // these lines.
            modelBuilder.Entity<ExPaymentArticles>().Property(a => a.PersonId).IsRequired(false);
            modelBuilder.Entity<ExPaymentArticles>().Property(a => a.FloatGroupId).IsRequired(false);



            // EnumToNumberConverter stores the AkPermissions value as a long number column, and
            // reads it back by casting the number to the enum.
            modelBuilder.Entity<AkPermissionGroups>()
                .Property(e => e.Permissions)
                .HasConversion(new EnumToNumberConverter<AkPermissions, long>());
            // Category is stored as a long number and mapped back to AkCategories the same way.
            modelBuilder.Entity<AkServiceSections>()
                .Property(e => e.Category)
                .HasConversion(new EnumToNumberConverter<AkCategories, long>());


        }
    }
}
