/*
 * Builds a document matrix report and feeds it to a Syncfusion grid view. Filter parses the From
 * and Until Persian date strings and asks the document service for rows in that range, optionally
 * limited to one account code, then replaces the rows in Result. SetSummaries fills the grid's
 * unbound summary cells with totals of the Bed and Bes columns. These totals use FilteredItems
 * when it has entries and Result otherwise. The grid export and column-setting actions reach the
 * view through property-change notifications raised under names that match no property. Each
 * navigation to the view reloads the account list.
 */
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared;
using Velviria.Models.Base;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Accountant.Data.Models.Dto;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using PersianDateTime;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class MatrixReportViewModel : ViewModelBase, INavigationAware
{
    private readonly IDialogService dialogService;
    private readonly IDocService docService;
    private readonly IAccountService accountService;
    private AccountDto? account;
    public AccountDto? Account { 
        get { return account; }
        set { SetProperty(ref account, value); }
    }
    public Columns? AllColumns { get; set; }
    public Columns? ActiveColumns { get; set; }
    /// <summary>
    /// Both dates default to the active financial year's bounds, and GetValueOrDefault turns a
    /// missing bound into DateTime.MinValue before it is formatted.
    /// </summary>
    public string From { get; set; } = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
    public string Until { get; set; } = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();
    public DelegateCommand FilterCommand { get; set; }
    public DelegateCommand<object> SetSummariesCommand { get; set; }
    public DelegateCommand GridSettingCommand { get; set; }
	public DelegateCommand GridExportCommand { get; set; }
	public SmartCollection<MatrixArticleDto> Result { get; set; } = new SmartCollection<MatrixArticleDto>();
    public ObservableCollection<AccountDto> Accounts { get; set; } = new ObservableCollection<AccountDto>();
    /// <summary>
    /// FilteredItems takes priority over Result when totals are computed, and this class itself
    /// only ever clears it.
    /// </summary>
    public List<MatrixArticleDto> FilteredItems { get; internal set; } = new List<MatrixArticleDto>();
    public MatrixReportViewModel(IDialogService dialogService, IDocService docService, IAccountService accountService)
    {
        Title = "گزارش ماتریسی اسناد";
        FilterCommand = new DelegateCommand(Filter);
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
        GridSettingCommand = new DelegateCommand(GridSetting);
        GridExportCommand = new DelegateCommand(GridExport);
        this.dialogService = dialogService;
        this.docService = docService;
        this.accountService = accountService;
    }

    private void GridExport()
    {
		// No property is named ExportGrid; whatever listens for this name is what performs the
		// export.
		RaisePropertyChanged("ExportGrid");
	}

    private void GridSetting()
    {
        var parameters = new DialogParameters
        {
            { "title", "گزارش ماتریسی" },
            { "allColumns", AllColumns },
            { "activeColumns", ActiveColumns },
        };
        // The chosen columns are applied only when the dialog closes with Yes; any other result
        // keeps the current ActiveColumns.
        dialogService.ShowDialog("GridColumnSelectorDView", parameters, result =>
        {
            if (result.Result == ButtonResult.Yes)
            {
                ActiveColumns = result.Parameters.GetValue<Columns>("activeColumns");
                // ActiveColumns has a plain setter, so this named notification is the only change
                // signal that listeners receive.
                RaisePropertyChanged("ActiveColumnsChanged");
            }
        });
    }

    private void SetSummaries(object obj)
    {
        // The cast throws if the command parameter is not a GridUnBoundRowEventsArgs, and columns
        // other than Bed and Bes are left unhandled.
        GridUnBoundRowEventsArgs args = (GridUnBoundRowEventsArgs)obj;
        if (args.Column.MappingName == "Bed")
        {
            // For example, filtered rows with Bed 1200 and 3400 give 4600, which "{0:n0}" renders
            // with group separators and no decimals, such as "4,600".
            var value = FilteredItems.Any() ? FilteredItems.Sum(x => x.Bed) : Result.Sum(x=>x.Bed);
            args.Value = string.Format("{0:n0}", value);
            args.Handled = true;
        }
        else if (args.Column.MappingName == "Bes")
        {
            var value = FilteredItems.Any() ? FilteredItems.Sum(x => x.Bes) : Result.Sum(x => x.Bes);
            args.Value = string.Format("{0:n0}", value);
            args.Handled = true;
        }
    }

    private async void Filter()
    {
        // Clearing this first makes the totals fall back to Result until the view fills
        // FilteredItems again.
        FilteredItems.Clear();
        DateTime from, until;
        try
        {
            // Parse throws on text it cannot read, and the catch shows a warning while leaving
            // Result as it was.
            from = PersianDateTime.Parse(From).ToDateTime();
            until = PersianDateTime.Parse(Until).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog(title: "هشدار", message: "فرمت تاریخ بدرستی انتخاب نشده است");
            return;
        }
		// A null Account, or a null inner Account, passes a null code to the service.
		var code = Account?.Account?.Code;
		var items = await docService.GetMatrixReport(from, until, code);
		// The old rows are replaced only after the await finishes, so they stay visible while the
		// query runs.
		Result.Clear();
		Result.AddRange(items);
    }

	#region navigation
	public override bool IsRepeat => false;
    /// <summary>
    /// Returning true lets Prism reuse this instance on every navigation to the view.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public void OnNavigatedFrom(NavigationContext navigationContext) { }
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Accounts is cleared first, so each navigation reloads the list once.
        Accounts.Clear();
        Accounts.AddRange((await accountService.GetRawAccountsWithParent()).Payload);
    }
    #endregion navigation
}
