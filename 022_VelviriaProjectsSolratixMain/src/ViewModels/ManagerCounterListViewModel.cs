/*
 * Backs a manager's list of received counters. Refresh turns the filter fields (a Persian-calendar
 * date range, a status and a staff member) into a shared CounterFindRequest. GetAllCountersCount
 * and GetManagerCounters then write the manager id onto that same request to fetch the total and
 * one page at a time. OnNavigatedTo runs the access check first, loads the staff list and records
 * the manager id. A selected counter can be edited in a dialog, which reruns the filters on a Yes
 * result, and two Stimulsoft reports print the selected counter's items.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Projects.Solratix.Main.ViewModels;

internal class ManagerCounterListViewModel : ViewModelBase, INavigationAware
{
    private readonly ISolratixRepo repo;
    private readonly IDialogService dialogService;
    private readonly IEventAggregator eventAggregator;
    /// <summary>
    /// Null until Refresh first runs. The paging methods change this same instance, so Skip, Take,
    /// ManagerId and FromManagers keep their values between calls until Refresh replaces it.
    /// </summary>
    private CounterFindRequest request;
    /// <summary>
    /// Buffer that GetManagerCounters returns. It is cleared and refilled on every page request, so
    /// a caller still holding the previous result sees it change.
    /// </summary>
    private List<PersonelCounterDto> counters = new();

    /// <summary>
    /// Zero until OnNavigatedTo confirms the user is a manager. It is used both as a query filter
    /// and as a parameter for the edit dialog.
    /// </summary>
    private int managerId;
    private StatusModel status;
    private PersonelDto personel;
    private PersonelCounterDto counter;
    private string fromDate = DateTime.Now.ToShortDateString();
    private string untilDate = DateTime.Now.ToShortDateString();
    /// <summary>
    /// Set only after a successful manager load, so the check and the staff load run once per
    /// instance. For a non-manager it stays false, and the check runs again on the next navigation.
    /// </summary>
    private bool isLoaded;
    public PersonelCounterDto Counter
    {
        get => counter;
        set => SetProperty(ref counter, value);
    }

    public PersonelDto Personel
    {
        get => personel;
        set => SetProperty(ref personel, value);
    }

    public StatusModel Status
    {
        get => status;
        set => SetProperty(ref status, value);
    }

    public string FromDate
    {
        get => fromDate;
        set => SetProperty(ref fromDate, value);
    }

    public string UntilDate
    {
        get => untilDate;
        set => SetProperty(ref untilDate, value);
    }

    public ObservableCollection<PersonelDto> Personels { get; set; } = new();
    /// <summary>
    /// One StatusModel for each AkReportStatuses value, labelled with its description and built
    /// once per instance for the status filter.
    /// </summary>
    public List<StatusModel> Statuses { get; } = Enum.GetValues<AkReportStatuses>()
            .Select(a => new StatusModel(a.GetDescription(), a)).ToList();

    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand ClearFiltersCommand { get; set; }
    public DelegateCommand EditCounterCommand { get; set; }
    public DelegateCommand PrintCounterCommand { get; set; }
    public DelegateCommand PrintReceivedCounterCommand { get; set; }

    public ManagerCounterListViewModel(ISolratixRepo repo, IDialogService dialogService, IEventAggregator eventAggregator)
    {
        this.repo = repo;
        this.dialogService = dialogService;
        this.eventAggregator = eventAggregator;
        Title = "لیست کانترهای دریافت شده";
        RefreshCommand = new DelegateCommand(Refresh);
        ClearFiltersCommand = new DelegateCommand(ClearFilters);
        EditCounterCommand = new DelegateCommand(EditCounter);
        PrintCounterCommand = new DelegateCommand(PrintCounter);
        PrintReceivedCounterCommand = new DelegateCommand(PrintReceivedCounter);
    }

    /// <summary>
    /// Prints the selected counter with SolratixCounterReport, wrapping each item's turn in a
    /// TurnDto and flattening it into a row. Cash, Credit and DoctorCommission receipts are summed
    /// separately, and a null receipt list gives 0. Sum is the services total minus all receipts,
    /// and it stays null when either list is null. For example, services of 500 with receipts of
    /// 200 cash and 100 credit give Payment 200, TotalReceive 100 and Sum 200.
    /// </summary>
    private void PrintReceivedCounter()
    {
        if (Counter == null)
            return;

        var reportPath = "Reports/SolratixCounterReport.mrt";
        var report = new StiReport();
        report.Load(reportPath);
        // Cashier and SendDate are looked up by name in the loaded template's dictionary. The send
        // date is converted to the Persian calendar.
        report.Dictionary.Variables["Cashier"].Value = ConstValues.User.Name;
        report.Dictionary.Variables["SendDate"].Value = DateTime.Now.ConvertMiladiToShamsi();
        report.RegBusinessObject("Items", Counter.Items
           .Select(a => new TurnDto { Turn = a.ReportItem.Turn }).Select(a => new
           {
               TurnDate = a.Date,
               PatientName = $"{a.Turn.Patient.Name} {a.Turn.Patient.LastName}",
               ServicePrice = a.Service?.BasePrice,
               Payment = a.Turn.Receives?.Where(x => x.CheckoutType == CheckoutTypes.Cash).Sum(x => x.Amount) ?? 0,
               TotalReceive = a.Turn.Receives?.Where(x => x.CheckoutType == CheckoutTypes.Credit).Sum(x => x.Amount) ?? 0,
               DoctorName = a.Turn.Doctor.Name,
               DoctorComission = a.Turn.Receives?.Where(x => x.CheckoutType == CheckoutTypes.DoctorCommission).Sum(x => x.Amount) ?? 0,
               Sum = a.Turn.Services?.Sum(x => x.Price) - a.Turn.Receives?.Sum(x => x.Amount),
               ServiceOnlyPrice = a.Turn.Services?.Sum(x => x.Price),
               SectionName = a.Service?.Section?.Name,
               ServiceName = a.Service?.Name,
               ReceivedFromProvider = a.Turn.Receives?.Sum(x => x.Amount),
               ReceiveDescription = a.ReceiveDescription
           }).ToList());
        report.RenderWithWpf();
        report.ShowWithWpf();
    }

    /// <summary>
    /// Prints the selected counter with SolratixCounterResponseReport, reading turn data directly
    /// from each item's ReportItem. The item's own Price goes into DoctorComission, and the
    /// patient's first and last names are kept as separate columns.
    /// </summary>
    private void PrintCounter()
    {
        if (Counter == null)
            return;

        var reportPath = "Reports/SolratixCounterResponseReport.mrt";
        var report = new StiReport();
        report.Load(reportPath);
        report.Dictionary.Variables["Cashier"].Value = ConstValues.User.Name;
        report.Dictionary.Variables["SendDate"].Value = DateTime.Now.ConvertMiladiToShamsi();
        report.RegBusinessObject("Items", Counter.Items
           .Select(a => new
           {
               ServicePrice = a.Service?.BasePrice,
               TurnDate = a.ReportItem.Turn.Date.ConvertMiladiToShamsi(),
               ReceiveDescription = a.ReportItem.CounterDesc,
               DoctorName = a.ReportItem.Turn.Doctor.Name,
               PatientName = a.ReportItem.Turn.Patient.Name,
               PatientLastName = a.ReportItem.Turn.Patient.LastName,
               DoctorComission = a.Price,
               SectionName = a.Service?.Section?.Name,
               ServiceName = a.Service?.Name
           }).ToList());
        report.RenderWithWpf();
        report.ShowWithWpf();
    }

    /// <summary>
    /// Opens the manager review dialog only for a selected counter whose report is neither Approved
    /// nor Rejected. Each blocked case shows a warning and returns. The dialog receives the counter
    /// and this manager's id, and only a Yes result reruns the filters.
    /// </summary>
    private void EditCounter()
    {
        if (Counter == null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ کانتری انتخاب نشده است");
            return;
        }

        if (Counter.Report.ReportStatus == AkReportStatuses.Approved)
        {
            dialogService.ShowMessageDialog("هشدار", "کانترهای تایید شده امکان بازبینی مجدد ندارند");
            return;
        }
        if (Counter.Report.ReportStatus == AkReportStatuses.Rejected)
        {
            dialogService.ShowMessageDialog("هشدار", "برای کانترهای رد شده، منتظر پاسخ پذیرش باشید");
            return;
        }

        var parameters = new DialogParameters
        {
            { "counter", Counter },
            { "managerId", managerId }
        };

        dialogService.ShowDialog("ManagerCheckCounterDView", parameters, r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                RefreshCommand.Execute();
            }
        });

    }

    /// <summary>
    /// Setting both dates to null rather than to today means Refresh builds a request with no date
    /// bounds, no status and no staff filter.
    /// </summary>
    private void ClearFilters()
    {
        FromDate = UntilDate = null;
        Status = null;
        Personel = null;

        Refresh();
    }

    /// <summary>
    /// Builds a new request from the filter fields without querying anything. Empty or unparsable
    /// date text quietly becomes a null bound: an invalid FromDate leaves the start open while
    /// UntilDate still applies. It then raises a change notification named RefreshFactors, and the
    /// loading itself happens in whoever calls GetAllCountersCount and GetManagerCounters.
    /// </summary>
    private void Refresh()
    {
        DateTime? fromTime = null;
        DateTime? untilTime = null;

        if (!string.IsNullOrEmpty(FromDate))
        {
            try
            {
                fromTime = PersianDateTime.Parse(FromDate).ToDateTime();
            }
            catch { }
        }

        if (!string.IsNullOrEmpty(UntilDate))
        {
            try
            {
                untilTime = PersianDateTime.Parse(UntilDate).ToDateTime();
            }
            catch { }
        }

        request = new CounterFindRequest
        {
            FromTime = fromTime,
            UntilTime = untilTime,
            Status = Status?.Status,
            PersonelId = Personel?.Person?.Id,
        };

        RaisePropertyChanged("RefreshFactors");
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {

    }

    /// <summary>
    /// Runs the access check and the first load once per instance. A user who is not a manager gets
    /// a warning, and the ManagerCounterListView tab is closed through the event aggregator before
    /// any data is loaded.
    /// </summary>
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (isLoaded)
            return;

        var userManager = await repo.GetPersonel(ConstValues.User.Id);
        if (!userManager.IsManager)
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
            eventAggregator.GetEvent<Velviria.Core.Events.CloseActiveTabEvent>().Publish("ManagerCounterListView");
            return;
        }

        Personels.AddRange(await repo.GetPersonel());

        // Assigned only after the staff list has loaded, so managerId stays 0 until both awaits
        // complete.
        managerId = userManager.Id;

        isLoaded = true;
    }

    /// <summary>
    /// Requires Refresh to have built the request first. It writes managerId and FromManagers
    /// into that shared request, as the page request does.
    /// </summary>
    internal int GetAllCountersCount()
    {
        request.ManagerId = managerId;
        request.FromManagers = true;
        return repo.GetAllCountersCount(request);
    }

    /// <summary>
    /// Fetches one page synchronously by blocking on the repository call. If Refresh has built a
    /// request, the paging and manager fields are set on that request. Before Refresh, the query
    /// carries only paging and the manager id. Rows are numbered from 1 within each page, so skip
    /// 20 with take 10 gives Row 1 to 10, not 21 to 30.
    /// </summary>
    internal IEnumerable<PersonelCounterDto> GetManagerCounters(int skip, int take)
    {
        var res = AsyncHelpers.RunSync(() =>
        {
            if (request != null)
            {
                request.Skip = skip;
                request.Take = take;
                request.FromManagers = true;
                request.ManagerId = managerId;

                return repo.GetCounters(request);
            }

            return repo.GetCounters(new CounterFindRequest { Skip = skip, Take = take, ManagerId = managerId });
        });

        counters.Clear();
        res.ForEach(a => a.Row = res.IndexOf(a) + 1);
        counters.AddRange(res);
        return counters;
    }
}
