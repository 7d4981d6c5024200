using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Modules.Trade.Main.ViewModels;

// The menu's "ReviewSellReportView": sold lines of a period, narrowed by the chosen person groups,
// persons, groups of goods and goods (ITradeReportService.GetReviewSellReport).
class ReviewSellReportViewModel : ViewModelBase, INavigationAware
{
    private readonly ITradeReportService reportService;
    private readonly ISharedFloatService floatService;
    private readonly IProductService productService;
    private readonly IDialogService dialogService;
    private bool isLoaded;
    public string FromDate { get; set; } = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
    public string EndDate { get; set; } = DateTime.Now.ToShortDateString();
    public ObservableCollection<FloatGroups> PersonGroups { get; set; } = new();
    public ObservableCollection<FloatItems> Persons { get; set; } = new();
    public ObservableCollection<TrCats> Cats { get; set; } = new();
    public ObservableCollection<TrProducts> Products { get; set; } = new();
    public ObservableCollection<object> SelectedPersonGroups { get; set; } = new();
    public ObservableCollection<object> SelectedPersons { get; set; } = new();
    public ObservableCollection<object> SelectedCats { get; set; } = new();
    public ObservableCollection<object> SelectedProducts { get; set; } = new();
    public ObservableCollection<ReviewSellDto> Results { get; set; } = new();
    public DelegateCommand FilterCommand { get; set; }

    public ReviewSellReportViewModel(ITradeReportService reportService, ISharedFloatService floatService, IProductService productService, IDialogService dialogService)
    {
        Title = "بررسی فروش کالا";
        this.reportService = reportService;
        this.floatService = floatService;
        this.productService = productService;
        this.dialogService = dialogService;
        FilterCommand = new DelegateCommand(Filter);
    }

    private async void Filter()
    {
        DateTime from, until;
        try
        {
            from = PersianDateTime.Parse(FromDate).ToDateTime();
            until = PersianDateTime.Parse(EndDate).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "تاریخ بدرستی انتخاب نشده است");
            return;
        }
        var result = await reportService.GetReviewSellReport(new ReviewSellReq(from, until,
            SelectedPersonGroups.Cast<FloatGroups>().Select(a => a.Id).ToList(),
            SelectedPersons.Cast<FloatItems>().Select(a => a.Id).ToList(),
            SelectedCats.Cast<TrCats>().Select(a => a.Id).ToList(),
            SelectedProducts.Cast<TrProducts>().Select(a => a.Id).ToList()));
        Results.Clear();
        Results.AddRange(result);
    }

    public override bool IsRepeat => false;
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public void OnNavigatedFrom(NavigationContext navigationContext) { }
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (isLoaded) return;
        isLoaded = true;
        var itemGroups = await floatService.GetFloatItemGroups(FloatTypes.Person);
        PersonGroups.AddRange(itemGroups.Select(a => a.FloatGroup).Distinct());
        Persons.AddRange(itemGroups.Select(a => a.FloatItem).Distinct());
        Cats.AddRange(productService.GetCats().ToList());
        Products.AddRange(await productService.GetSimpleProducts());
    }
}
