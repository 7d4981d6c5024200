/*
 * Backs a Prism dialog that gathers present, normal treatment turns for one past day, totals their
 * money and sends them as a counter report. Opening the dialog checks permission, then fills the
 * section, service and doctor lists and takes any turns passed in. Search loads turns from the
 * repository under the chosen filters and recomputes the totals. Choosing a section narrows the
 * service list through the PropertyChanged handler. Submit writes a pending report and moves the
 * shown turns to counter mode, Print renders them through a Stimulsoft report, and SubmitAndPrint
 * runs both.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;
using PersianDateTime;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Velviria.Projects.Solratix.Main.ViewModels;

internal class SendCounterDViewModel : BindableBase, IDialogAware
{
    #region Fields

    /// <summary>
    /// Every distinct service from all loaded sections; Services is refilled from it whenever no
    /// section is chosen.
    /// </summary>
    List<AkServices> allServices;
    private readonly ISolratixRepo repo;
    private readonly IDialogService dialogService;
    private string date;
    private AkServiceSections section;
    private AkServices service;
    private DoctorDto doctor;
    private decimal totalServicesPrice;
    private decimal totalReceivedPrice;
    private decimal remainingPrice;

    #endregion

    #region Properties

    public decimal TotalServicesPrice
    {
        get => totalServicesPrice;
        set => SetProperty(ref totalServicesPrice, value);
    }

    public decimal TotalReceivedPrice
    {
        get => totalReceivedPrice;
        set => SetProperty(ref totalReceivedPrice, value);
    }

    public decimal RemainingPrice
    {
        get => remainingPrice;
        set => SetProperty(ref remainingPrice, value);
    }

    public AkServiceSections Section
    {
        get => section;
        set => SetProperty(ref section, value);
    }

    public AkServices Service
    {
        get => service;
        set => SetProperty(ref service, value);
    }

    public DoctorDto Doctor
    {
        get => doctor;
        set => SetProperty(ref doctor, value);
    }

    public string Date
    {
        get => date;
        set => SetProperty(ref date, value);
    }

    public ObservableCollection<TurnDto> Turns { get; set; }

    public ObservableCollection<AkServiceSections> Sections { get; set; }
    public ObservableCollection<AkServices> Services { get; set; }

    public ObservableCollection<DoctorDto> Doctors { get; set; }

    public DelegateCommand SubmitCommand { get; set; }

    public DelegateCommand<object> SetSummariesCommand { get; set; }

    public DelegateCommand SearchCommand { get; set; }

    public DelegateCommand SubmitAndPrintCommand { get; set; }

    public DelegateCommand PrintCommand { get; set; }

    #endregion

    public SendCounterDViewModel(ISolratixRepo repo, IDialogService dialogService)
    {
        this.repo = repo;
        this.dialogService = dialogService;
        allServices = new();
        Turns = new();
        Sections = new();
        Services = new();
        Doctors = new();
        PropertyChanged += SendCounterDViewModel_PropertyChanged;
        SubmitCommand = new DelegateCommand(Submit);
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
        SearchCommand = new DelegateCommand(Search);
        SubmitAndPrintCommand = new DelegateCommand(SubmitAndPrint);
        PrintCommand = new DelegateCommand(Print);
    }

    #region Methods

    /// <summary>
    /// Each report row is built from one shown turn, with receive amounts split by checkout type.
    /// ActualPrice is the service total minus the receive total, so services of 500 with receives
    /// of 200 give 300; it is null when either list is null.
    /// </summary>
    private void Print()
    {
        string viewPath = "Reports/SolratixCounterReport.mrt";
        var sti = new StiReport();
        sti.Load(viewPath);
        sti.Dictionary.Variables["Cashier"].Value = ConstValues.User.Name;
        sti.Dictionary.Variables["SendDate"].Value = DateTime.Now.ConvertMiladiToShamsi();
        sti.RegBusinessObject("Items", Turns.Select(a => new
        {
            Date = a.Date,
            Anesthetist = a.PatientFullName,
            Price = a.Service?.BasePrice,
            TotalPrice = a.Turn.Receives?.Where(x => x.CheckoutType == CheckoutTypes.Anesthetist)
                .Sum(r => r.Amount) ?? 0,
            SpecificDoctorPrice = a.Turn.Receives?.Where(x => x.CheckoutType == CheckoutTypes.SpecificDoctor)
                .Sum(r => r.Amount) ?? 0,
            SpecificDoctor = a.Turn.Doctor.Name,
            IncomePrice = a.Turn.Receives?.Where(x => x.CheckoutType == CheckoutTypes.Assistant)
                .Sum(r => r.Amount) ?? 0,
            ActualPrice = a.Turn.Services?.Sum(s => s.Price) - a.Turn.Receives?.Sum(r => r.Amount),
            MainPrice = a.Turn.Services?.Sum(s => s.Price),
            Section = a.Service?.Section?.Name,
            Service = a.Service?.Name,
            Discount = a.Turn.Receives?.Sum(r => r.Amount),
            Description = a.ReceiveDescription
        }));
        sti.RenderWithWpf(true);
        sti.ShowWithWpf();
    }

    /// <summary>
    /// Keeps Services in step with Section: a null section restores the full list, and a section
    /// with no services leaves it empty.
    /// </summary>
    private void SendCounterDViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Section))
        {
            Services.Clear();
            if (Section == null)
            {
                Services.AddRange(allServices);
                return;
            }

            if (Section.Services != null && Section.Services.Any())
                Services.AddRange(Section.Services);
        }
    }

    /// <summary>
    /// Print runs synchronously and shows the report first; Submit is async void, so Execute
    /// returns before its repository calls finish.
    /// </summary>
    private void SubmitAndPrint()
    {
        PrintCommand.Execute();
        SubmitCommand.Execute();
    }

    /// <summary>
    /// Search parses Date as a Persian date and warns and stops if it fails to parse.
    /// </summary>
    private async void Search()
    {
        DateTime? date = null;
        try
        {
            date = PersianDateTime.Parse(Date).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
            return;
        }

        // Only days at least two days back pass: with today the 10th the limit is the 8th, so the
        // 8th is accepted and the 9th rejected.
        if (date.Value.Date >
            DateTime.Now.Date.AddDays(-2))
        {
            dialogService.ShowMessageDialog("هشدار", "فقط کانتر های نوبت های دو روز گذشته به قبل قابل انتخاب هستند");
            return;
        }

        // FromTime and UntilTime are the same date, so the search covers a single day; unset
        // filters are passed as null.
        TurnFindRequest findRequest = new()
        {
            FromTime = date,
            UntilTime = date,
            SectionName = Section?.Name,
            DoctorName = Doctor?.Doctor?.Name,
            ServiceName = Service?.Name,
            Status = AkTurnStatuses.Present,
            TurnMode = AkTurnModes.Normal,
            TurnType = AkTurnTypes.Treatment
        };
        Turns.Clear();
        var turns = await repo.GetTurns(findRequest);
        // Numbers rows from 1 in the order the repository returned them.
        turns.ForEach(a => a.Row = turns.IndexOf(a) + 1);

        turns = await repo.GetFinancialTurns(turns);
        Turns.AddRange(turns);
        Turns.Refresh();
        // RemainingPrice is derived from the two totals, so it must be set after them.
        TotalReceivedPrice = Turns.Sum(a => a.TotalReceived);
        TotalServicesPrice = Turns.Sum(a => a.TotalPrice);
        RemainingPrice = TotalServicesPrice - TotalReceivedPrice;
    }

    /// <summary>
    /// Handles the grid's unbound summary row: for each known column it sums that amount over all
    /// shown turns and marks the event handled; other columns are left to the grid. The n0 format
    /// drops decimals and adds group separators.
    /// </summary>
    private void SetSummaries(object obj)
    {
        if (obj == null)
            return;
        var e = (GridUnBoundRowEventsArgs)obj;
        if (e.Column.MappingName == "Turn.Price")
        {
            e.Value = $"{Turns.SelectMany(a => a.Turn.Services).Sum(x => x.Price):n0}";
            e.Handled = true;
        }
        else if (e.Column.MappingName == nameof(TurnDto.TotalPrice))
        {
            e.Value = $"{Turns.Sum(x => x.TotalPrice):n0}";
            e.Handled = true;
        }
        else if (e.Column.MappingName == nameof(TurnDto.Pos))
        {
            e.Value = $"{Turns.Sum(a => a.Pos):n0}";
            e.Handled = true;
        }
        else if (e.Column.MappingName == nameof(TurnDto.CardToCard))
        {
            e.Value = $"{Turns.Sum(a => a.CardToCard):n0}";
            e.Handled = true;
        }
        else if (e.Column.MappingName == nameof(TurnDto.Cash))
        {
            e.Value = $"{Turns.Sum(a => a.Cash):n0}";
            e.Handled = true;
        }
    }

    /// <summary>
    /// The report takes the date of the first shown turn, so Turns must hold at least one turn or
    /// First throws. It records the current user as counter, is stored as pending, and gets one
    /// item per turn.
    /// </summary>
    private async void Submit()
    {
        AkTurnReports report = new AkTurnReports()
        {
            Counter = await repo.GetPersonel(ConstValues.User.Id),
            Date = Turns.First().Turn.Date,
            Time = DateTime.Now.TimeOfDay,
            ReportStatus = AkReportStatuses.Pending,
            ReportItems = Turns.Select(a => new AkTurnReportItems
            {
                TurnId = a.Turn.Id
            }).ToList()
        };
        // TurnMode is changed on the loaded turns before the report is inserted and the turn ids
        // are sent as counter turns; the dialog then closes with Yes.
        Turns.ForEach(a => a.Turn.TurnMode = AkTurnModes.Counter);
        report = await repo.InsertTurnReport(report);
        await repo.SendCounterTurns(Turns.Select(a => a.Turn.Id));
        RequestClose.Invoke(new DialogResult(ButtonResult.Yes));
    }

    #region Prism

    public string Title => "بررسی گزارش کانتر";

    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// Runs each time the dialog opens; the lists are filled with AddRange and not cleared first.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {

        var hasPermission = PermissionChecker.HasPermission(typeof(SendCounterDView));
        if (!hasPermission)
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
            // Closing goes through the dispatcher with BeginInvoke, so it runs after the open call
            // returns, and the result is No.
            await Application.Current.Dispatcher.BeginInvoke(new Action(() => { RequestClose?.Invoke(new DialogResult(ButtonResult.No)); }));
            return;
        }

        var data = await repo.GetFullSections(AkCategories.Medical);
        Sections.AddRange(data);
        // Distinct removes services listed under more than one section, as judged by AkServices'
        // equality.
        allServices.AddRange(data.SelectMany(a => a.Services).Distinct());
        Services.AddRange(allServices);
        var doctors = await repo.GetFullDoctors();
        Doctors.AddRange(doctors);
        // A list's send button hands its chosen turns under "turns"; they are shown as found.
        if (parameters.TryGetValue<List<TurnDto>>("turns", out var turns))
            Turns.AddRange(turns);
    }

    #endregion

    #endregion
}
