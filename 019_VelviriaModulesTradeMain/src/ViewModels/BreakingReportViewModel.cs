/*
 * Drives a product breakdown report screen. On first navigation it loads lookup lists from the
 * injected services: person groups and persons, warehouses, categories, products, marketers and
 * provinces. Property setters and selection-collection handlers then narrow the dependent lists,
 * such as cities by province, persons by group, and products and subcategories by category. Filter
 * parses the two date strings, builds a BreakingReportRequest from the current selections and
 * replaces Result with the returned rows, which ShowPackage can rescale between single units and
 * packages. SetSummaries and Print both read FilteredItems when it has rows and Result otherwise.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Syncfusion.UI.Xaml.Grid;
using Columns = Syncfusion.UI.Xaml.Grid.Columns;

namespace Velviria.Modules.Trade.Main.ViewModels;

/// <summary>
/// Because IsNavigationTarget returns true, Prism reuses this instance on later navigations, and
/// the isLoaded flag keeps the lookup lists from being loaded twice.
/// </summary>
internal class BreakingReportViewModel : ViewModelBase, INavigationAware
{
    /// <summary>
    /// Both column sets are handed to the column selector dialog in GridSetting. ActiveColumns is
    /// replaced only when that dialog returns Yes.
    /// </summary>
    public Columns AllColumns { get; set; }
    public Columns ActiveColumns { get; set; }
    /// <summary>
    /// Holds the full category list from OnNavigatedTo. Subcategories are picked from it by
    /// ParentCatId.
    /// </summary>
    private List<TrCats> allCats = new();
    /// <summary>
    /// Holds the raw rows of the last Filter call. ChangeUnit rescales these rows and rebuilds
    /// Result from them.
    /// </summary>
    private List<Velviria.Models.Dtos.Trade.BreakingReportDto> items = new();
    /// <summary>
    /// Nothing in this class fills this list, so it stays empty unless other code in the assembly
    /// sets it. While it is empty, totals and printing fall back to Result.
    /// </summary>
    public List<Velviria.Models.Dtos.Trade.BreakingReportDto> FilteredItems { get; internal set; } = new();
    private FloatGroups personGroup;
    /// <summary>
    /// It is set before the first await in OnNavigatedTo, so a second navigation that arrives while
    /// loading is still running does not start another load.
    /// </summary>
    private bool isLoaded;
    private readonly ISharedFloatService floatService;
    private readonly IWarehouseService warehouseService;
    private readonly IProductService productService;
    private readonly IDialogService dialogService;
    private readonly ITradeReportService reportService;
    private readonly ISellService sellService;
    private readonly ISharedUserService userService;
    public SourceTypesRecord SourceType
    {
        get => sourceType; set
        {
            SetProperty(ref sourceType, value);
        }
    }
    /// <summary>
    /// The default range comes from ConstValues.SaleMali as short date strings. Filter must be able
    /// to read these strings with PersianDateTime.Parse, or it shows a warning and stops.
    /// </summary>
    public string FromDate { get; set; } = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();

    public string EndDate { get; set; } = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();
    public ObservableCollection<TrCats> MainCats { get; set; } = new();
    public ObservableCollection<TrCats> SubCats { get; set; } = new();
    public ObservableCollection<FloatGroups> PersonGroups { get; set; } = new();
    public ObservableCollection<FloatItems> Persons { get; set; } = new();
    public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();
    public ObservableCollection<TrCats> Cats { get; set; } = new();
    public ObservableCollection<TrProducts> Products { get; set; } = new();
    public ObservableCollection<TrMarketers> Marketers { get; set; } = new();
    public ObservableCollection<MainProviences> Proviences { get; set; } = new();
    public ObservableCollection<MainCities> Cities { get; set; } = new();
    public MainProviences Provience
    {
        get => provience;
        // Changing the province always empties Cities. A null province leaves the list empty, and
        // otherwise its Cities collection is copied in.
        set
        {
            SetProperty(ref provience, value);
            Cities.Clear();
            if (value != null)
            {
                Cities.AddRange(value.Cities);
            }
        }
    }
    public MainCities City { get => city; set => SetProperty(ref city, value); }
    public bool ShowPackage
    {
        get => showPackage;
        // The flag is stored before the rows are converted, so a Filter call made later still sees
        // the current unit mode.
        set
        {
            SetProperty(ref showPackage, value);
            ChangeUnit(value);
        }
    }

    /// <summary>
    /// Rows with ProductPackage above zero are rescaled and all other rows are kept unchanged. For
    /// example, with ProductPackage 12, Quantity 24 and Price 100, pack=true gives Quantity 2 and
    /// Price 1200, and pack=false applied to that row gives Quantity 24 and Price 100 again.
    /// </summary>
    private void ChangeUnit(bool pack)
    {
        var filteredItems = new List<Velviria.Models.Dtos.Trade.BreakingReportDto>();
        if (items != null && items.Any())
        {

            items.ToList().ForEach(a =>
            {
                if (a.ProductPackage > 0)
                {
                    if (pack)
                    {
                        a.Quantity = a.Quantity / a.ProductPackage;
                    }
                    else
                    {
                        a.Quantity = a.Quantity * a.ProductPackage;
                    }
                    a.Price = pack ? a.Price * a.ProductPackage : a.Price / a.ProductPackage;
                }
                filteredItems.Add(a);
            });
        }
        // Result is emptied and refilled, not patched, so the grid shows exactly the converted
        // rows in their original order.
        Result.Clear();
        Result.AddRange(filteredItems);
        Result.Refresh();
    }

    /// <summary>
    /// Passed unchanged as the second argument of GetProductBreakingReport.
    /// </summary>
    public int TransactionTypeIndex { get; set; }

    public ObservableCollection<TrCats> SelectedCats { get; set; } = new();
    /// <summary>
    /// These are typed as object for multi-select binding, but the handlers and Filter cast every
    /// element to TrCats.
    /// </summary>
    public ObservableCollection<object> SelectedMainCats { get; set; } = new();
    public ObservableCollection<object> SelectedSubCats { get; set; } = new();
    /// <summary>
    /// Id 0 shows all products. Otherwise products in this subcategory or in its child categories
    /// are shown.
    /// </summary>
    public TrCats SubCat
    {
        get => subCat;
        set
        {
            // Per the summary above, a null value stores the selection but leaves Products as it
            // is.
            SetProperty(ref subCat, value);
            if (value != null)
            {
                Products.Clear();
                if (value.Id == 0)
                {
                    Products.AddRange(allProducts);

                    return;
                }
                // A product matches on its own category or on its category's parent. This relies
                // on each product's Cat being populated.
                Products.AddRange(allProducts.Where(a => a.CatId == value.Id || a.Cat.ParentCatId == value.Id));
            }
        }
    }
    public TrCats MainCat
    {
        get => mainCat;
        set
        {
            // Id 0 shows every product and empties SubCats. Any other category shows products in
            // it or in its direct children and appends those children to SubCats.
            SetProperty(ref mainCat, value);
            if (mainCat != null)
            {
                Products.Clear();
                if (mainCat.Id == 0)
                {
                    Products.AddRange(allProducts);
                    SubCats.Clear();
                    return;
                }
                Products.AddRange(allProducts.Where(a => a.CatId == value.Id || a.Cat.ParentCatId == value.Id));
                SubCats.AddRange(allCats.Where(a => a.ParentCatId == value.Id));
            }
        }
    }
    public ObservableCollection<BreakingReportDto> Result { get; set; } = new();
    public FloatGroups PersonGroup
    {
        get => personGroup; set
        {
            // A null group lists every person. Otherwise only persons linked to that group are
            // listed, and Distinct removes persons that appear in several links.
            SetProperty(ref personGroup, value);
            Persons.Clear();
            if (value != null)
            {
                Persons.AddRange(allItemGroups.Where(a => a.FloatGroup.Id == value.Id).Select(a => a.FloatItem).Distinct());
            }
            else
            {
                Persons.AddRange(allItemGroups.Select(a => a.FloatItem).Distinct());
            }
        }
    }
    public FloatItems Person { get; set; }
    public TrWarehouses Warehouse { get; set; }
    public TrProducts Product { get; set; }
    public TrMarketers Marketer { get; set; }
    public ObservableCollection<SourceTypesRecord> Sources { get; set; } = new();
    public DelegateCommand FilterCommand { get; set; }
    public DelegateCommand<object> SetSummariesCommand { get; set; }
    public DelegateCommand PrintCommand { get; set; }
    public DelegateCommand<object> SetFactorTypeCommand { get; set; }
    public DelegateCommand GridSettingCommand { get; set; }
    public DelegateCommand GridExportCommand { get; set; }
    public BreakingReportViewModel(ISharedFloatService floatService, IWarehouseService warehouseService
        , IProductService productService, IDialogService dialogService, ITradeReportService reportService,
        ISellService sellService,ISharedUserService userService)
    {
        // Each command only forwards to a private method, so its behaviour lives in that method.
        FilterCommand = new DelegateCommand(() => Filter());
        SetSummariesCommand = new DelegateCommand<object>((a) => SetSummaries(a));
        SetFactorTypeCommand = new DelegateCommand<object>((a) => SetFactorType(a));

        this.floatService = floatService;
        this.warehouseService = warehouseService;
        this.productService = productService;
        this.dialogService = dialogService;
        this.reportService = reportService;
        this.sellService = sellService;
        this.userService = userService;
        base.Title = "گزارش تفکیکی کالا";
        PrintCommand = new DelegateCommand(() => Print());
        // These handlers rebuild Products every time one of the multi-selection collections
        // changes.
        SelectedCats.CollectionChanged += SelectedCats_CollectionChanged;
        SelectedMainCats.CollectionChanged += SelecteMaindCats_CollectionChanged;
        SelectedSubCats.CollectionChanged += SelectedSubCats_CollectionChanged;
        GridSettingCommand = new DelegateCommand(GridSetting);

        GridExportCommand = new DelegateCommand(GridExport);

        // Every SourceTypes value becomes a choice, shown by its description and carrying the enum
        // value that Filter sends.
        var items = Enum.GetValues(typeof(SourceTypes)).Cast<SourceTypes>().ToList();
        Sources.AddRange(items.Select(a=> new SourceTypesRecord(a.GetDescription(), a)));
    }

    /// <summary>
    /// The name does not match any property of this class, so only PropertyChanged subscribers that
    /// check for this exact name react to it.
    /// </summary>
    private void GridExport()
    {
        RaisePropertyChanged("ExportGrid");
    }

    private void GridSetting()
    {
        var param = new DialogParameters
            {
                { "title", "تفکیک کالا" },
                { "allColumns", AllColumns },
                { "activeColumns", ActiveColumns }
            };

        // The dialog gets both column sets. On Yes, the returned activeColumns replace
        // ActiveColumns and the custom ActiveColumnsChanged name is raised, because the
        // auto-property raises nothing by itself.
        dialogService.ShowDialog("GridColumnSelectorDView", param,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    ActiveColumns = r.Parameters.GetValue<Columns>("activeColumns");
                    RaisePropertyChanged("ActiveColumnsChanged");
                }
            });
    }

    /// <summary>
    /// An empty selection leaves Products empty. A selected item with Id -1 shows every product,
    /// and otherwise only products whose CatId equals a selected subcategory are shown, with no
    /// parent matching.
    /// </summary>
    private void SelectedSubCats_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        Products.Clear();
        if (SelectedSubCats.Count > 0)
        {
            if (SelectedSubCats.Cast<TrCats>().Any(a => a.Id == -1))
            {
                Products.AddRange(allProducts);
                return;
            }
            var cats = SelectedSubCats.Cast<TrCats>().ToList();
            Products.AddRange(allProducts.Where(a => cats.Any(x => x.Id == a.CatId)));
        }
    }

    /// <summary>
    /// With at least one main category selected, SubCats is rebuilt. Id -1 shows all products and
    /// leaves SubCats empty, and otherwise products directly in the selected categories and those
    /// categories' children are listed. An empty selection only clears Products.
    /// </summary>
    private void SelecteMaindCats_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        Products.Clear();
        if (SelectedMainCats.Count > 0)
        {
            SubCats.Clear();
            if (SelectedMainCats.Cast<TrCats>().Any(a => a.Id == -1))
            {
                Products.AddRange(allProducts);

                return;
            }
            var cats = SelectedMainCats.Cast<TrCats>().ToList();
            Products.AddRange(allProducts.Where(a => cats.Any(x => x.Id == a.CatId)));
            SubCats.AddRange(allCats.Where(a => cats.Any(x => x.Id == a.ParentCatId)));
        }
    }

    /// <summary>
    /// The argument is parsed as an integer, so non-numeric text throws. Null and 0 mean no filter,
    /// 1 selects Normal and 2 selects Return, and any other number keeps the previous value.
    /// </summary>
    private void SetFactorType(object obj)
    {
        if (obj == null)
        {
            factorType = null;
            return;
        }
        var index = int.Parse(obj.ToString());
        if (index == 0)
        {
            factorType = null;
            return;
        }
        if (index == 1)
        {
            factorType = FactorTypes.Normal;
            return;
        }
        if (index == 2)
        {
            factorType = FactorTypes.Return;
        }
    }

    /// <summary>
    /// Works like the subcategory handler: Id -1 means all products, matching uses CatId only, and
    /// an empty selection leaves Products empty.
    /// </summary>
    private void SelectedCats_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        Products.Clear();
        if (SelectedCats.Count > 0)
        {
            if (SelectedCats.Cast<TrCats>().Any(a => a.Id == -1))
            {
                Products.AddRange(allProducts);
                return;
            }
            var cats = SelectedCats.Cast<TrCats>().ToList();
            Products.AddRange(allProducts.Where(a => cats.Any(x => x.Id == a.CatId)));
        }
    }

    private MainProviences provience;
    private MainCities city;

    private void Print()
    {
        // The template path is relative, so it resolves against the process's current working
        // directory.
        var savedPath = "Reports/TafkikKalaReport.mrt";
        var report = new StiReport();
        report.Load(savedPath);
        // The current date is passed through ConvertMiladiToShamsi before being placed in the
        // report.
        report.Dictionary.Variables["Date"].Value = DateTime.Now.ConvertMiladiToShamsi();
        report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
        report.Dictionary.Variables["ReportType"].Value = "گزارش تفکیک کالا";
        report.Dictionary.Variables["FromDate"].Value = FromDate;
        report.Dictionary.Variables["ToDate"].Value = EndDate;
        report.Dictionary.Variables["GroupCustomer"].Value = PersonGroup?.Name;
        // The category caption is built from SelectedCats names, not from the main or subcategory
        // selections that Filter uses.
        report.Dictionary.Variables["GroupMain"].Value = string.Join(", ",SelectedCats.Cast<TrCats>().Select(a => a.Name));
        var list = FilteredItems.Any() ? FilteredItems : Result.ToList();
        // Registered under the name Items with a fixed projection, so the template's data source
        // must use these exact field names.
        report.RegBusinessObject("Items",list.Select(a => new { a.FactorUId, a.Date, a.Person, a.Warehouse, a.ParentCat, a.ChildCat, a.Product, a.Quantity, @Price = a.Price, a.DiscountPercent, a.Discount, a.Tax, a.FinalPrice, a.Avarez, a.TotalPrice }));
        // The report is rendered with its progress flag set to true before the WPF viewer opens.
        report.RenderWithWpf(true);
        report.ShowWithWpf();

    }

    private void SetSummaries(object obj)
    {
        // The argument must be a GridUnBoundRowEventsArgs or the cast throws.
        var o = (GridUnBoundRowEventsArgs)obj;
        // Each of six columns gets its sum formatted with n0, so with Tax values 1500 and 2500 the
        // cell shows 4,000 with the current culture's separator. Quantity has no suffix and the
        // other five append a fixed text suffix. Columns not listed here are left unhandled.
        if (o.Column.MappingName == "Quantity")
        {
            var sum = FilteredItems.Any() ? FilteredItems.Sum(a => a.Quantity) : Result.Sum(a => a.Quantity);
            o.Value = string.Format("{0:n0}", sum);
            o.Handled = true;
            return;
        }
        if (o.Column.MappingName == "Discount")
        {
            var sum = FilteredItems.Any() ? FilteredItems.Sum(a => a.Discount) : Result.Sum(a => a.Discount);
            o.Value = string.Format("{0:n0} ریال", sum);
            o.Handled = true;
            return;
        }
        if (o.Column.MappingName == "Tax")
        {
            var sum = FilteredItems.Any() ? FilteredItems.Sum(a => a.Tax) : Result.Sum(a => a.Tax);
            o.Value = string.Format("{0:n0} ریال", sum);
            o.Handled = true;
            return;
        }
        if (o.Column.MappingName == "TotalPrice")
        {
            var sum = FilteredItems.Any() ? FilteredItems.Sum(a => a.TotalPrice) : Result.Sum(a => a.TotalPrice);
            o.Value = string.Format("{0:n0} ریال", sum);
            o.Handled = true;
            return;
        }
        if (o.Column.MappingName == "FinalPrice")
        {
            var sum = FilteredItems.Any() ? FilteredItems.Sum(a => a.FinalPrice) : Result.Sum(a => a.FinalPrice);
            o.Value = string.Format("{0:n0} ریال", sum);
            o.Handled = true;
            return;
        }
        if (o.Column.MappingName == "Avarez")
        {
            var sum = FilteredItems.Any() ? FilteredItems.Sum(a => a.Avarez) : Result.Sum(a => a.Avarez);
            o.Value = string.Format("{0:n0} ریال", sum);
            o.Handled = true;
        }
    }

    /// <summary>
    /// Parsing both dates comes first, and a failure shows a warning before any request is sent.
    /// The call is async void, so a failure thrown by the service is not observed here.
    /// </summary>
    private async void Filter()
    {
        DateTime fromdate, enddate;
        try
        {
            fromdate = PersianDateTime.Parse(this.FromDate).ToDateTime();
            enddate = PersianDateTime.Parse(this.EndDate).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ بدرستی انتخاب نشده است");
            return;
        }
        // Category rule: selected main categories are used, Id -1 removes the category filter
        // (null), and any subcategory selection replaces them. For example, main {A, B} with sub
        // {A1} sends only A1's Id. An empty main selection sends an empty Id list, not null.
        var cats = SelectedMainCats.Cast<TrCats>().ToList();
        if (cats.Any(a=>a.Id == -1))
        {
            cats = null;
        }
        if (SelectedSubCats.Any())
        {
            cats = SelectedSubCats.Cast<TrCats>().ToList();
        }
        var result = await reportService.GetProductBreakingReport(new BreakingReportRequest
        {
            CatIds = cats?.Select(a => a.Id),
            FloatGroupId = PersonGroup?.Id,
            FloatItemId = Person?.Id,
            FromDate = fromdate,
            UntilDate = enddate,
            ProductId = Product?.Id,
            WarehouseId = Warehouse?.Id,
            MarketerId = Marketer?.Id,
            FactorType = factorType,
            ProvienceId = Provience?.Id,
            CityId = City?.Id,
            SourceType = SourceType?.SourceType

        }, TransactionTypeIndex);
        // New rows replace items. In package mode they go through ChangeUnit(true), which also
        // fills Result, so the fresh rows are converted just once.
        items = result.ToList();
        if (showPackage)
        {
            ChangeUnit(true);
            return;
        }
        Result.Clear();
        Result.AddRange(items);
    }

    public override bool IsRepeat
    {
        get { return false; }
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {

    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (!isLoaded)
        {
            isLoaded = true;
            // Person links and products are loaded before the dependent lists, because
            // PersonGroups, Persons and Products are projected from them.
            this.allItemGroups = await floatService.GetFloatItemGroups(FloatTypes.Person);
            this.allProducts = await productService.GetProducts();
            PersonGroups.AddRange(allItemGroups.Select(a => a.FloatGroup).Distinct());
            Persons.AddRange(allItemGroups.Select(a => a.FloatItem).Distinct());
            Warehouses.AddRange((await warehouseService.GetWarehouses()).Payload);
            // Categories come back synchronously. MainCats keeps only those without a parent,
            // sorted by name.
            allCats = productService.GetCats().ToList();
            MainCats.AddRange(allCats.Where(a => !a.ParentCatId.HasValue).OrderBy(a => a.Name));
            Products.AddRange(allProducts);
            Marketers.AddRange(await sellService.GetMarketers());
            Proviences.AddRange(await userService.GetAllProviences());
        }
    }

    /// <summary>
    /// These stay null until OnNavigatedTo finishes, and the category, person-group and selection
    /// filters read them.
    /// </summary>
    private IEnumerable<FloatItemGroupDto> allItemGroups;
    private TrCats mainCat;
    private TrCats subCat;
    private IEnumerable<TrProducts> allProducts;
    /// <summary>
    /// A null value sends no factor-type filter. It is set only through SetFactorType.
    /// </summary>
    private FactorTypes? factorType;
    private bool showPackage;
    private SourceTypesRecord sourceType;

    /// <summary>
    /// Name is the text shown in the list, and SourceType is the value placed in the request.
    /// </summary>
    public record SourceTypesRecord(string Name,SourceTypes SourceType);
}
