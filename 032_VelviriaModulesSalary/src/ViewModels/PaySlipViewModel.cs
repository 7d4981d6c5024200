/*
 * Builds one month's pay-slip list from personnel contracts and lets the user edit and finalize
 * the slips. Submit derives the month's date range in the current Persian year, loads contracts
 * from the salary service and adds one row per contract with the days it covers. SelectPaySlip
 * opens an edit dialog for a row, and FinalSubmit sends the temporary slips to be finalized; both
 * reload the list through SubmitCommand afterwards.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Salary.Data.Service.Contracts;
using Velviria.Modules.Salary.Models.Dtos;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Salary.ViewModels;
internal partial class PaySlipViewModel : ViewModelBase, INavigationAware
{
    public string From { get; set; }
    public string Until { get; set; }
    public MonthRecord Month { get; set; }
    private PaySlipDto _paySlip;

    public PaySlipDto PaySlip
    {
        get { return _paySlip; }
        set { SetProperty(ref _paySlip, value); }
    }

    public List<MonthRecord> Months { get; set; }
    public ObservableCollection<PaySlipDto> PaySlips { get; set; }

    private readonly DialogService dialogService;
    private readonly ISalaryService salaryService;
    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand<PaySlipDto> SelectPaySlipCommand { get; set; }
    public DelegateCommand FinalSubmitCommand { get; set; }

    private async void FinalSubmit()
    {
        // Finalizing needs a slip on every row, so rows without one are listed by person name and
        // the whole operation stops. This check also keeps a.PaySlip non-null in the filters
        // below.
        if (PaySlips.Any(a => a.PaySlip == null))
        {
            var names = string.Join('\n', PaySlips
                .Where(a => a.PaySlip == null)
                .Select(a => a.Contract.Personel.FloatPerson.FloatItem.Name));
            var text = "پرسنل زیر دارای فیش حقوقی ثبت شده نیستند: \n " + names;
            dialogService.ShowMessageDialog("هشدار", text);
            return;
        }
        if (PaySlips.All(a => a.PaySlip?.Status == PaySlipStatuses.Submitted))
        {
            dialogService.ShowMessageDialog("هشدار", "فیش حقوقی تمام پرسنل ثبت نهایی شده است");
            return;
        }

        // Only Temporary slips are sent; rows in any other status are left as they are.
        var paySlips = PaySlips
            .Where(a => a.PaySlip.Status == PaySlipStatuses.Temporary)
            .Select(a => a.PaySlip).ToList();
        paySlips = await salaryService.FinilizePaySlips(paySlips);
        dialogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد");
        SubmitCommand.Execute();
    }

    private void SelectPaySlip(PaySlipDto obj)
    {
        if (obj == null)
            return;

        // A finalized slip cannot be edited, while a row with no slip passes this check and opens
        // the dialog.
        if (obj.PaySlip?.Status == PaySlipStatuses.Submitted)
        {
            dialogService.ShowMessageDialog("هشدار", "این فیش حقوقی نهایی شده و امکان ویرایش ندارد");
            return;
        }
        DialogParameters parameters = new()
        {
            { "paySlip" , obj },
            { "from" , from },
            { "to" , to },
            { "daysCount" , daysCount },
        };
        dialogService.ShowDialog("PersonelPaySlipDView", parameters, r =>
         {
             if (r.Result == ButtonResult.Yes)
                 SubmitCommand.Execute();
         });
    }

    /// <summary>
    /// Set by Submit and handed to the edit dialog; before the first Submit they hold their default
    /// values.
    /// </summary>
    private DateTime from;
    private DateTime to;
    private int daysCount;

    private async void Submit()
    {
        PaySlips.Clear();
        if (Month == null)
        {
            dialogService.ShowMessageDialog("هشدار", "ماه انتخاب نشده است");
            return;
        }

        daysCount = PersianDateTime.GetDaysInMonth(PersianDateTime.Now.Year, Month.MonthValue);

        from = new PersianDateTime(PersianDateTime.Now.Year, Month.MonthValue, 1).ToDateTime();
        to = new PersianDateTime(PersianDateTime.Now.Year, Month.MonthValue, daysCount).ToDateTime();
        var contracts = await salaryService.GetContracts(from, to);

        foreach (var item in contracts)
        {
            // Clamps the contract to the month and counts days inclusively. For a 31-day month and
            // a contract starting on its 10th and ending later, cFrom is the 10th, cUntil is the
            // 31st, and days is 21 + 1 = 22. The int cast drops any fraction.
            var cFrom = new List<DateTime> { from, item.Contract.FromDate }.Max();
            var cUntil = new List<DateTime> { to, item.Contract.UntilDate }.Min();
            var days = (cUntil - cFrom).TotalDays + 1;
            // An existing slip's WorkingDays takes priority over the computed count, and Row
            // numbers start at 1 in insertion order.
            PaySlips.Add(new()
            {
                Contract = item.Contract,
                Row = PaySlips.Count + 1,
                TotalDays = daysCount,
                WorkingDays = item.Contract.PaySlips?.FirstOrDefault()?.WorkingDays ?? (int)days
            });
        }
    }

    public override bool IsRepeat => true;

    /// <summary>
    /// Returning true makes Prism reuse this instance on navigation, so Month and PaySlips persist
    /// between visits.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {

    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {

    }

    public record MonthRecord(string MonthName, int MonthValue);
}
