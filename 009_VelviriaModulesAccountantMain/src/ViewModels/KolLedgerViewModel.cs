/*
 * Lets the user enter a date range as text, turns it into DateTime values, asks the account
 * service for ledger rows in that range and shows them in a bound collection. From and Until start
 * as ConstValues.SaleMali bounds passed through ConvertMiladiToShamsi. SubmitCommand runs Submit,
 * which parses both strings with PersianDateTime before the service is called.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using Velviria.Models.Dtos.Accountant;
using Velviria.Models.Helpers.Extensions;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;


namespace Velviria.Modules.Accountant.Main.ViewModels;
internal class KolLedgerViewModel: ViewModelBase,INavigationAware  
{
    private readonly IAccountService accountService;
    private readonly IDialogService dialogService;
    private string from = ConstValues.SaleMali.From.GetValueOrDefault().ConvertMiladiToShamsi();
    public string From
    {
        get { return from; }
        set
        {
            SetProperty(ref from, value);

        }
    }
    private string until = ConstValues.SaleMali.Until.GetValueOrDefault().ConvertMiladiToShamsi();

    public string Until
    {
        get { return until; }
        set { SetProperty(ref until, value); }
    }
    public DelegateCommand SubmitCommand { get; set; }

    /// <summary>
    /// Submit fills this same collection in place instead of assigning a new one, so views bound to
    /// it update through collection change notifications.
    /// </summary>
    public ObservableCollection<KolLedgerDto> Result { get; set; } = new();
    public KolLedgerViewModel(
        IAccountService accountService,
        IDialogService dialogService)
    {

        this.accountService = accountService;
        this.dialogService = dialogService;
        SubmitCommand = new DelegateCommand(Submit);
    }
    
    private async void Submit()
    {
        DateTime from;
        DateTime until;
        // The bare catch takes any parse exception from either string, shows a message dialog and
        // stops before the service is called.
        try
        {
            from = PersianDateTime.Parse(From).ToDateTime();
            until = PersianDateTime.Parse(Until).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ بدرستی انتخاب نشده است");
            return;
        }
        // Clearing happens only after the fetch returns, so a rejected date leaves the previous
        // rows on screen and two quick submits do not both append their rows.
        var x = await accountService.GetKolLedger(from,until);
        Result.Clear();
        Result.AddRange(x);
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning true lets Prism reuse this instance when navigating back, so the typed dates
        // and shown rows are kept.
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
       
    }
}
