/*
 * Loads profit and loss account rows for a date range through the account service, supplies the
 * grid's summary-row values, and prints the rows through a Stimulsoft report. Filter clears and
 * refills ResultAccounts, and both SetSummaries and Print read that same collection. IsLoading is
 * shared by Filter and OnNavigatedTo, and Filter refuses to start while it is set. Each navigation
 * to the view reloads the season and month lists.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Helpers.Extensions;
using PersianDateTime;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Syncfusion.UI.Xaml.Grid;
using System.Windows;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class AccPLViewModel : ViewModelBase, INavigationAware
{
    private readonly IAccountService accountService;

    private readonly IDialogService dialogService;

    private bool isLoading;
    public bool IsLoading {
        get {
            return isLoading;
        }
        set {
            SetProperty(ref isLoading, value);
        }
    }

    public DelegateCommand FilterCommand { get; set; }
    public DelegateCommand<object> SetSummariesCommand { get; set; }
    public DelegateCommand PrintCommand { get; set; }
    /// <summary>
    /// Both dates start at the ConstValues.SaleMali range and are passed to the service unchanged,
    /// even when null. Print uses GetValueOrDefault, so a null date prints as default(DateTime)
    /// converted to Shamsi.
    /// </summary>
    public DateTime? From { get; set; } = ConstValues.SaleMali.From;
    public DateTime? Until { get; set; } = ConstValues.SaleMali.Until;
    public ObservableCollection<AccountDto> ResultAccounts { get; set; } = new();
    public ObservableCollection<SeasonDto> SeasonAccounts { get; set; } = new();
    public ObservableCollection<SeasonDto> MonthAccounts { get; set; } = new();

    public AccPLViewModel(IAccountService accountService, IDialogService dialogService)
    {
        Title = "تراز سود و زیان";
        FilterCommand = new DelegateCommand(Filter);
        PrintCommand = new DelegateCommand(Print);
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);

        this.accountService = accountService;
        this.dialogService = dialogService;
    }

    private void Print()
    {
        // Without this early return, ResultAccounts.Last() below would throw on an empty
        // collection.
        if (ResultAccounts.Count <= 0)
            return;

        string path = "Reports/PLReport.mrt";
        StiReport report = new();
        report.Load(path);
        ((StiExpression)report.Dictionary.Variables["Date"]).Value = PersianDateTime.Now.ToString();
        ((StiExpression)report.Dictionary.Variables["User"]).Value = ConstValues.User.Name;
        ((StiExpression)report.Dictionary.Variables["FromDate"]).Value = From.GetValueOrDefault().ConvertMiladiToShamsi();
        ((StiExpression)report.Dictionary.Variables["UntilDate"]).Value = Until.GetValueOrDefault().ConvertMiladiToShamsi();
        ((StiExpression)report.Dictionary.Variables["FinalRemain"]).Value = ResultAccounts.Last().FinalRemain;
        // The report sees only this projection, registered under the name Items, so the template
        // can use only these six property names.
        report.RegBusinessObject("Items", ResultAccounts.Select(a => new { Desc = a.Account.Desc, TotalBedAmount = a.TotalBedAmount, TotalBesAmount = a.TotalBesAmount, SubtractBedAmount = a.SubtractBedAmount, SubtractBesAmount = a.SubtractBesAmount, FinalRemain = a.FinalRemain }));
        report.ShowWithWpf();
    }
        
    private void SetSummaries(object obj)
    {
        // The command parameter must be a GridUnBoundRowEventsArgs, or the cast throws. Columns
        // with other mapping names fall through every branch and stay unhandled, so the grid keeps
        // its own value for them.
        GridUnBoundRowEventsArgs content = (GridUnBoundRowEventsArgs)obj;
        if (content.Column.MappingName == "TotalBedAmount")
        {
            // The n0 format gives group separators and no decimals. For example, a sum of 1234567
            // shows as 1,234,567 under a culture that uses commas.
            content.Value = $"{ResultAccounts.Sum(a => a.TotalBedAmount):n0}";
            content.Handled = true;
        }
        else if (content.Column.MappingName == "TotalBesAmount")
        {
            content.Value = $"{ResultAccounts.Sum(a => a.TotalBesAmount):n0}";
            content.Handled = true;
        }
        else if (content.Column.MappingName == "SubtractBedAmount")
        {
            content.Value = $"{ResultAccounts.Sum(a => a.SubtractBedAmount):n0}";
            content.Handled = true;
        }
        else if (content.Column.MappingName == "SubtractBesAmount")
        {
            content.Value = $"{ResultAccounts.Sum(a => a.SubtractBesAmount):n0}";
            content.Handled = true;
        }
        else if (content.Column.MappingName == "FinalRemain")
        {
            // The remaining balance is not summed. The last row's value is shown instead, so rows
            // with 100 and then 250 show 250. With no rows the value is null, which formats as an
            // empty string.
            content.Value = $"{ResultAccounts.LastOrDefault()?.FinalRemain:n0}";
            content.Handled = true;
        }
    }

    private async void Filter()
    {
        if (IsLoading)
        {
            this.dialogService.ShowMessageDialog("هشدار", "لطفا تا پایان انجام عملیات قبلی، منتظر بمانید");
            return;
        }
        // IsLoading is reset in finally, so a throwing service call does not leave later Filter
        // calls showing only the warning.
        IsLoading = true;
        try
        {
            // The old rows are cleared before the await, so the grid is empty while the request
            // runs.
            ResultAccounts.Clear();
            ListResponse<AccountDto> response = await accountService.GetReviewAccountsForPLReport(From, Until);
            ResultAccounts.AddRange(response.Payload);

            ResultAccounts.Refresh();
        }
        finally
        {
            IsLoading = false;
        }
    }

    public override bool IsRepeat => false;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning true lets Prism reuse this instance on every navigation to the view, so
        // filters and loaded rows persist between visits.
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Seasons and months are cleared before being filled, so each navigation to this view reloads
    /// the lists.
    /// </summary>
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Setting IsLoading here makes a Filter call during this load show the warning. Seasons
        // are loaded first and months second, one after the other.
        IsLoading = true;
        try
        {
            SeasonAccounts.Clear();
            MonthAccounts.Clear();
            SeasonAccounts.AddRange((await accountService.GetReviewSeasons()).Payload);
            MonthAccounts.AddRange((await accountService.GetReviewMonths()).Payload);
        }
        finally
        {
            IsLoading = false;
        }
    }
}
