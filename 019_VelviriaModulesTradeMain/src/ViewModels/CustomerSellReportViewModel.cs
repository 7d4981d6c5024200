/*
 * Backs a customer sales report screen. Navigating to it loads the person-type float item groups
 * and fills PersonGroups with their distinct float groups, which the user can pick from. The
 * filter command turns the two Persian date strings into DateTime values and asks the sell service
 * for the report rows, which it puts in Result. Both dates start at the bounds of
 * ConstValues.SaleMali.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class CustomerSellReportViewModel : ViewModelBase, INavigationAware
{
    private IEnumerable<FloatItemGroupDto> allItemGroups;
    private FloatGroups personGroup;
    private readonly ISharedFloatService floatService;
    private readonly IDialogService dialogService;
    private readonly ISellService sellService;
    public FloatGroups PersonGroup
    {
        get => personGroup; set { SetProperty(ref personGroup, value); }
    }
    public DelegateCommand FilterCommand { get; set; }
    /// <summary>
    /// GetValueOrDefault yields DateTime's default value when the bound is null, so the box then
    /// shows that date rather than being empty.
    /// </summary>
    public string FromDate { get; set; } = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
    public string EndDate { get; set; } = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();
    public ObservableCollection<FloatGroups> PersonGroups { get; set; } = new();
    public ObservableCollection<CustomerSellReportDto> Result { get; set; } = new();
    public CustomerSellReportViewModel(ISharedFloatService floatService, IDialogService dialogService, ISellService sellService)
    {
        Title = "گزارش فروش به مشتری";
        this.floatService = floatService;
        this.dialogService = dialogService;
        this.sellService = sellService;
        FilterCommand = new(Filter);
    }

    /// <summary>
    /// Async void because it is bound to FilterCommand, so any exception thrown by
    /// GetCustomerSellReport is not caught here.
    /// </summary>
    private async void Filter()
    {
        // Clearing comes before parsing, so an invalid date leaves the grid empty rather than
        // showing rows from the previous filter.
        Result.Clear();
        DateTime from, until;
        try
        {
            from = PersianDateTime.Parse(FromDate).ToDateTime();
            until = PersianDateTime.Parse(EndDate).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ بدرستی انتخاب نشده است");
            return;
        }

        // With no group selected, PersonGroup is null and FloatGroupId is sent as null.
        Result.AddRange(await sellService.GetCustomerSellReport(new()
        {
            FromDate = from,
            UntilDate = until,
            FloatGroupId = PersonGroup?.Id
        }));
    }
    public override bool IsRepeat => false;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // allItemGroups is kept in a field, but only its FloatGroup values reach the view.
        allItemGroups = await floatService.GetFloatItemGroups(FloatTypes.Person);
        PersonGroups.AddRange(allItemGroups.Select(a => a.FloatGroup).Distinct());
    }
}
