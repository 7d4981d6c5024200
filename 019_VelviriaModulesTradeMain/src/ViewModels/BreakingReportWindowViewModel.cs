/*
 * Drives a product breakdown report window. It loads lookup lists once, narrows the dependent pick
 * lists as selections change, queries the report service, and shows grid totals and a printable
 * report. The constructor wires the commands and the collection-change handlers, then starts
 * InitValues. InitValues fills allItemGroups, allProducts and allCats, the backing lists that the
 * PersonGroup setter and the category handlers filter from. Filter validates the dates and the
 * warehouse, builds a BreakingReportRequest and replaces Result. SetSummaries and Print both read
 * Result, so they reflect the most recent successful Filter.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using PersianToolkit;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    /// <summary>
    /// Bound to the report window: the filter properties are two-way inputs, and the
    /// ObservableCollections feed the pick lists and the result grid.
    /// </summary>
    class BreakingReportWindowViewModel : ViewModelBase ,INavigationAware
    {
        public int TransactionTypeIndex { get; set; }
        /// <summary>
        /// Property initializers run before the constructor body, so this string is formatted
        /// before SetLanguage is called. A null bound becomes default(DateTime) through
        /// GetValueOrDefault. Filter later parses this text as a Persian date.
        /// </summary>
        public string FromDate { get; set; } = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
        public string EndDate { get; set; } = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();
        private FloatGroups personGroup;
        public FloatGroups PersonGroup
        {
            get { return personGroup; }
            set 
            { 
                // Setting a group rebuilds Persons from allItemGroups, the person-to-group pairs
                // loaded by InitValues. The Person property is left unchanged.
                SetProperty(ref personGroup, value); 
                Persons.Clear();
                if (value != null)
                {
                    // For example, choosing a group with Id 5 keeps only the items paired with
                    // group 5, with duplicates removed by Distinct.
                    Persons.AddRange(allItemGroups.Where(a => a.FloatGroup.Id == value.Id).Select(a => a.FloatItem).Distinct());
                }
                else
                {
                    // A null group restores every distinct person, the same list InitValues
                    // builds.
                    Persons.AddRange(allItemGroups.Select(a => a.FloatItem).Distinct());
                }
            }
        }
        public FloatItems Person { get; set; }
        public TrWarehouses Warehouse { get; set; }
        public TrProducts Product { get; set; }
        public TrMarketers Marketer { get; set; }
        public ObservableCollection<TrCats> MainCats { get; set; } = new ObservableCollection<TrCats>();
        public ObservableCollection<TrCats> SubCats { get; set; } = new ObservableCollection<TrCats>();
        public ObservableCollection<FloatGroups> PersonGroups { get; set; } = new ObservableCollection<FloatGroups>();
        public ObservableCollection<FloatItems> Persons { get; set; } = new ObservableCollection<FloatItems>();
        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new ObservableCollection<TrWarehouses>();
        public ObservableCollection<TrCats> Cats { get; set; } = new ObservableCollection<TrCats>();
        public ObservableCollection<TrProducts> Products { get; set; } = new ObservableCollection<TrProducts>();
        public ObservableCollection<TrMarketers> Marketers { get; set; } = new ObservableCollection<TrMarketers>();
        public ObservableCollection<TrCats> SelectedCats { get; set; } = new ObservableCollection<TrCats>();
        /// <summary>
        /// Typed as object for binding to a multi-select control, but every handler and Filter
        /// casts the entries to TrCats, so Cast throws if any entry is of another type.
        /// </summary>
        public ObservableCollection<object> SelectedMainCats { get; set; } = new ObservableCollection<object>();
        public ObservableCollection<object> SelectedSubCats { get; set; } = new ObservableCollection<object>();
        public ObservableCollection<BreakingReportDto> Result { get; set; } = new ObservableCollection<BreakingReportDto>();
        public DelegateCommand FilterCommand { get; set; }
        public DelegateCommand<object> SetSummariesCommand { get; set; }
        public DelegateCommand PrintCommand { get; set; }
        Libs.Data.Shared.Services.Float.Contracts.ISharedFloatService floatService;
        Data.Service.Contracts.IWarehouseService warehouseService;
        Data.Service.Contracts.IProductService productService;
        IDialogService dialogService;
        ITradeReportService reportService;
        ISellService sellService;
        /// <summary>
        /// Guards InitValues so the lookup lists load at most once per instance.
        /// </summary>
        bool isLoaded;

        public BreakingReportWindowViewModel(Libs.Data.Shared.Services.Float.Contracts.ISharedFloatService floatService, Data.Service.Contracts.IWarehouseService warehouseService, Data.Service.Contracts.IProductService productService, IDialogService dialogService, ITradeReportService reportService, ISellService sellService)
        {
            ConfigHelper.Instance.SetLanguage(ConfigHelper.Language.FarsiIran);
            FilterCommand = new DelegateCommand(Filter);
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
            this.floatService = floatService;
            this.warehouseService = warehouseService;
            this.productService = productService;
            this.dialogService = dialogService;
            this.reportService = reportService;
            this.sellService = sellService;
            Title = "گزارش تفکیکی کالا";
            PrintCommand = new DelegateCommand(Print);
            SelectedCats.CollectionChanged += SelectedCats_CollectionChanged;
            SelectedMainCats.CollectionChanged += SelecteMaindCats_CollectionChanged;
            SelectedSubCats.CollectionChanged += SelectedSubCats_CollectionChanged;
            InitValues();
        }

        /// <summary>
        /// Rebuilds Products on every change to the sub-category selection. An empty selection
        /// leaves Products empty, and an entry with Id -1 restores all products. Otherwise a
        /// product is kept when its CatId equals a selected Id; selecting sub-categories 7 and 9
        /// keeps products with CatId 7 or 9.
        /// </summary>
        private void SelectedSubCats_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Products.Clear();
            if (SelectedSubCats.Count > 0)
            {
                if (SelectedSubCats.Cast<TrCats>().Any(a => a.Id == -1))
                {
                    Products.AddRange(allProducts);
                }
                else
                {
                    var cats = SelectedSubCats.Cast<TrCats>().ToList();
                    Products.AddRange(allProducts.Where(a => cats.Any(x => x.Id == a.CatId)));
                }
            }
        }

        private List<TrCats> allCats = new();
        /// <summary>
        /// Main-category changes rebuild both Products and SubCats. SubCats is cleared only when
        /// the selection is non-empty, so deselecting everything empties Products but keeps the
        /// previous SubCats. With the -1 entry, SubCats stays empty.
        /// </summary>
        private void SelecteMaindCats_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Products.Clear();
            if (SelectedMainCats.Count > 0)
            {
                SubCats.Clear();
                if (SelectedMainCats.Cast<TrCats>().Any(a => a.Id == -1))
                {
                    Products.AddRange(allProducts);
                }
                else
                {
                    var cats = SelectedMainCats.Cast<TrCats>().ToList();
                    Products.AddRange(allProducts.Where(a => cats.Any(x => x.Id == a.CatId)));
                    // Selecting main category 3 fills SubCats with the categories whose
                    // ParentCatId is 3, next to the products filed directly under CatId 3.
                    SubCats.AddRange(allCats.Where(a => cats.Any(x => x.Id == a.ParentCatId)));
                }
            }
        }

        private IEnumerable<FloatItemGroupDto> allItemGroups;
        private IEnumerable<TrProducts> allProducts;
        /// <summary>
        /// Loads lookup lists unless isLoaded is set. This fills allCats, MainCats and Cats.
        /// </summary>
        private async void InitValues()
        {
            if (!isLoaded)
            {
                // Set before the first await, so a second call made while the loads are still
                // pending returns at once instead of adding duplicates.
                isLoaded = true;
                allItemGroups = await floatService.GetFloatItemGroups(FloatTypes.Person);
                allProducts = await productService.GetProducts();
                PersonGroups.AddRange(allItemGroups.Select(a => a.FloatGroup).Distinct());
                Persons.AddRange(allItemGroups.Select(a => a.FloatItem).Distinct());
                // The warehouse call returns a wrapper, and only its Payload is shown.
                Warehouses.AddRange((await warehouseService.GetWarehouses()).Payload);
                // GetCats is called synchronously, unlike the other loads. allCats is kept for
                // building SubCats later.
                allCats = productService.GetCats().ToList();
                Cats.AddRange(allCats);
                // Main categories are the root entries, those with no parent, sorted by Name.
                MainCats.AddRange(allCats.Where(a => a.ParentCatId == null).OrderBy(a=>a.Name));
                Products.AddRange(allProducts);
                Marketers.AddRange(await sellService.GetMarketers());
            }
        }

        /// <summary>
        /// Same filtering as the sub-category handler, driven by SelectedCats. Print also reads
        /// SelectedCats for the GroupMain report variable.
        /// </summary>
        private void SelectedCats_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Products.Clear();
            if (SelectedCats.Count > 0)
            {
                if (SelectedCats.Cast<TrCats>().Any(a => a.Id == -1))
                {
                    Products.AddRange(allProducts);
                }
                else
                {
                    var cats = SelectedCats.Cast<TrCats>().ToList();
                    Products.AddRange(allProducts.Where(a => cats.Any(x => x.Id == a.CatId)));
                }
            }
        }

        private void Print()
        {
            // A relative path, resolved against the process's current directory. The variables
            // assigned below are looked up by name in this template's dictionary.
            var filePath = "Reports/TafkikKalaReport.mrt";
            var report = new StiReport();
            report.Load(filePath);
            ((Stimulsoft.Report.Components.StiExpression)report.Dictionary.Variables["Date"]).Value =DateTime.Now.ConvertMiladiToShamsi("yyyy/MM/dd");
            ((Stimulsoft.Report.Components.StiExpression)report.Dictionary.Variables["CompanyName"]).Value =ConstValues.CompanyName;
            ((Stimulsoft.Report.Components.StiExpression)report.Dictionary.Variables["ReportType"]).Value = "گزارش تفکیک کالا";
            ((Stimulsoft.Report.Components.StiExpression)report.Dictionary.Variables["FromDate"]).Value = this.FromDate;
            ((Stimulsoft.Report.Components.StiExpression)report.Dictionary.Variables["ToDate"]).Value = this.EndDate;
            ((Stimulsoft.Report.Components.StiExpression)report.Dictionary.Variables["GroupCustomer"]).Value = PersonGroup?.Name;
            ((Stimulsoft.Report.Components.StiExpression)report.Dictionary.Variables["GroupMain"]).Value = string.Join(", ", SelectedCats.Cast<TrCats>().Select(a => a.Name));
            // Registers the current Result rows under the name Items as an anonymous projection of
            // the listed columns. A Print run before any Filter registers an empty set.
            report.RegBusinessObject("Items", Result.Select(a => new
            {
                a.FactorUId,
                a.Date,
                a.Person,
                a.Warehouse,
                a.ParentCat,
                a.ChildCat,
                a.Product,
                a.Quantity,
                a.Price,
                a.DiscountPercent,
                a.Discount,
                a.Tax,
                a.FinalPrice
            }));
            // Renders first, then opens the WPF viewer on the rendered pages.
            report.RenderWithWpf(true);
            report.ShowWithWpf();
        }

        /// <summary>
        /// Handles the grid's unbound summary row. For Quantity, Discount, Tax, TotalPrice and
        /// FinalPrice it sums that field over Result, formats the total with the n0 pattern and
        /// sets Handled so the grid uses the supplied value. Any other column is left to the grid.
        /// For example, quantities 3 and 1200 display as 1,203 with the current culture's group
        /// separator. The money columns get a currency suffix.
        /// </summary>
        private void SetSummaries(object obj)
        {
            var item = (GridUnBoundRowEventsArgs)obj;
            if (item.Column.MappingName == "Quantity")
            {
                item.Value = string.Format("{0:n0}", this.Result.Sum(a => a.Quantity));
                item.Handled = true;
            }
            else if(item.Column.MappingName == "Discount")
            {
                item.Value = string.Format("{0:n0} ریال", this.Result.Sum(a => a.Discount));
                item.Handled = true;
            }
            else if (item.Column.MappingName == "Tax")
            {
                item.Value = string.Format("{0:n0} ریال", this.Result.Sum(a => a.Tax));
                item.Handled = true;
            }
            else if (item.Column.MappingName == "TotalPrice")
            {
                item.Value = string.Format("{0:n0} ریال", this.Result.Sum(a => a.TotalPrice));
                item.Handled = true;
            }
            else if (item.Column.MappingName == "FinalPrice")
            {
                item.Value = string.Format("{0:n0} ریال", this.Result.Sum(a => a.FinalPrice));
                item.Handled = true;
            }
        }

        /// <summary>
        /// Checks run in order: dates, then warehouse selection, then warehouse access. Each
        /// failure shows a warning and returns before Result is touched.
        /// </summary>
        private async void Filter()
        {
            DateTime fromDate;
            DateTime untilDate;
            try
            {
                // Any parse exception, including from null or empty text, is caught by the bare
                // catch and reported as a date-format warning.
                fromDate = PersianDateTime.Parse(FromDate).ToDateTime();
                untilDate = PersianDateTime.Parse(EndDate).ToDateTime();
            }
            catch 
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ بدرستی انتخاب نشده است");
                return;
            }
            var mainCatIds = SelectedMainCats.Cast<TrCats>().ToList();
            // An Id of -1 among the main categories means no category filter, so the list becomes
            // null and CatIds is sent as null.
            if (mainCatIds.Any(a => a.Id == -1))
            {
                mainCatIds = null;
            }
            if (Warehouse == null)
            {
                dialogService.ShowMessageDialog("هشدار", "انبار انتخاب نشده است");
                return;
            }
            // Restricted warehouses require the current user's Id to appear in WarehouseAccesses.
            // Warehouses open to all users skip the check.
            if (!Warehouse.HasAccessForAllUsers)
            {
                var warehouses = new List<TrWarehouses>();
                warehouses.Add(Warehouse);
                foreach (var w in warehouses.Where(a => !a.HasAccessForAllUsers))
                {
                    if (!w.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id))
                    {
                        dialogService.ShowMessageDialog("هشدار", "شما دسترسی کار با انبار " + w.Name + " را ندارید");
                        return;
                    }
                }
            }
            // A non-empty sub-category selection replaces the main-category list, including one
            // that was set to null for -1.
            if (SelectedSubCats.Any())
            {
                mainCatIds = SelectedSubCats.Cast<TrCats>().ToList();
            }
            // The conditional parses as (mainCatIds?.Any() ?? false) ? ids : null, so both a null
            // list and an empty list send null CatIds. Unselected optional filters go as null Ids.
            // TransactionTypeIndex is passed as a separate argument.
            var result = await reportService.GetProductBreakingReport(new BreakingReportRequest
            {
                CatIds = mainCatIds?.Any()??false ? mainCatIds.Select(a=>a.Id):null,
                FloatGroupId = this.PersonGroup?.Id,
                FloatItemId = this.Person?.Id,
                FromDate = fromDate,
                UntilDate = untilDate,
                ProductId=this.Product?.Id,
                WarehouseId=this.Warehouse?.Id,
                MarketerId=this.Marketer?.Id
            },this.TransactionTypeIndex);
            // Cleared and refilled in place, so the grid's binding to the same collection sees the
            // new rows.
            Result.Clear();
            Result.AddRange(result);
        }

        public override bool IsRepeat => false;

        /// <summary>
        /// Returning true makes Prism reuse this instance for navigation to the view, so the
        /// filters and results persist.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Leaves the filters and Result untouched when navigating away.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }
        /// <summary>
        /// Loads nothing: the constructor's InitValues has already loaded the lookup lists.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
