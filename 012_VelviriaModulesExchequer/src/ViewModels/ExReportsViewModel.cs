/*
 * Builds a receive or payment report for customers. On the first navigation it loads customer
 * groups, their members and banks, and later navigations reuse that data. Filter turns the
 * selected bank, group, person, date range, transaction type and cheque status into an
 * ExFindRequest. It sends the request to the receive or the payment query, depending on IsReceive,
 * and fills Result with the rows. The grid's summary row, the Stimulsoft print-out and the column
 * and export actions all read Result or ActiveColumns, so they reflect the last Filter run.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Exchequer.ViewModels;

internal class ExReportsViewModel : ViewModelBase, INavigationAware
{
    /// <summary>
    /// Combo-box position that Filter turns into a receive or payment type. Position 0, or any
    /// unknown value, means no type filter; position 2 means CreditCard when receiving but Other
    /// when paying.
    /// </summary>
    public int TxTypeIndex { get; set; }
    /// <summary>
    /// Combo-box position that Filter turns into a cheque status, using a different table for
    /// receive and payment; position 0 means any status.
    /// </summary>
    public int StatusIndex { get; set; }
    public bool IsReceive { get; set; } = true;
    public DateTime? FromDate { get; set; } = ConstValues.SaleMali.From;
    public DateTime? UntilDate { get; set; } = ConstValues.SaleMali.Until;
    /// <summary>
    /// When true, the date range filters on the record date (FromDate/UntilDate). When false, it
    /// filters on the cheque receipt date instead, and the other pair is sent as null.
    /// </summary>
    public bool IsByReside { get; set; } = true;
    public ObservableCollection<FloatGroups> PersonGroups { get; set; } = new ObservableCollection<FloatGroups>();
    private FloatGroups _PersonGroup;
    public FloatGroups PersonGroup
    {
        get => _PersonGroup;
        // Selecting a group rebuilds Persons from allItemGroups so that only that group's members
        // are listed. Clearing the group lists every loaded customer again.
        set
        {
            SetProperty(ref _PersonGroup, value);
            Persons.Clear();
            if (value != null)
            {
                Persons.AddRange(allItemGroups
                    .Where(a => a.FloatGroup.Id == value.Id)
                    .Select(a => a.FloatItem).Distinct());
            }
            else
            {
                Persons.AddRange(allItemGroups
                    .Select(a => a.FloatItem).Distinct());
            }
        }
    }
    public ObservableCollection<FloatItems> Persons { get; set; } = new ObservableCollection<FloatItems>();
    public ObservableCollection<ExBanks> Banks { get; set; } = new ObservableCollection<ExBanks>();
    public FloatItems Person { get; set; }
    public ExBanks Bank { get; set; }
    public ObservableCollection<ExReportDto> Result { get; set; } = new ObservableCollection<ExReportDto>();
    public Columns AllColumns { get; set; }
    public Columns ActiveColumns { get; set; }
    public DelegateCommand FilterCommand { get; set; }
    public DelegateCommand<object> SetSummariesCommand { get; set; }
    public DelegateCommand PrintCommand { get; set; }
    public DelegateCommand GridSettingCommand { get; set; }
    public DelegateCommand GridExportCommand { get; set; }
    /// <summary>
    /// Customer group and member pairs loaded in OnNavigatedTo. They are the single source for both
    /// PersonGroups and Persons.
    /// </summary>
    private IEnumerable<Models.Dtos.FloatItemGroupDto> allItemGroups;
    private bool isLoaded = false;
    private readonly ISharedFloatService floatService;
    private readonly IExchequerService exchequerService;
    private readonly IDialogService dialogService;

    public ExReportsViewModel(ISharedFloatService floatService,
        IExchequerService exchequerService,
        IDialogService dialogService)
    {
        Title = "گزارش دریافت/پرداخت";
        this.floatService = floatService;
        this.exchequerService = exchequerService;
        this.dialogService = dialogService;
        FilterCommand = new DelegateCommand(Filter);
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
        PrintCommand = new DelegateCommand(Print);
        GridSettingCommand = new DelegateCommand(GridSetting);
        GridExportCommand = new DelegateCommand(GridExport);
    }

    private void GridExport()
    {
        // Raises a change notification named ExportGrid instead of changing any property. The
        // export itself is left to whatever listens for that name.
        RaisePropertyChanged("ExportGrid");
    }

    private void GridSetting()
    {
        var parameters = new DialogParameters
        {
            { "title", "تفکیک کالا" },
            { "allColumns", AllColumns },
            { "activeColumns", ActiveColumns }
        };
        // Only a Yes result replaces ActiveColumns. The view is then told through the notification
        // name ActiveColumnsChanged, not through the ActiveColumns property name.
        dialogService.ShowDialog("GridColumnSelectorDView", parameters, r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                ActiveColumns = r.Parameters.GetValue<Columns>("activeColumns");
                RaisePropertyChanged("ActiveColumnsChanged");
            }
        });
    }

    private void Print()
    {
        // Relative path, resolved against the process working directory.
        var path = "Reports/ReceivePaymentReport.mrt";
        StiReport report = new StiReport();
        report.Load(path);
        report.Dictionary.Variables["Date"].Value = DateTime.Now.ConvertMiladiToShamsi("yyyy/MM/dd");
        report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
        report.Dictionary.Variables["ReportType"].Value = (IsReceive ? "دریافت" : "پرداخت");
        // A null date becomes DateTime.MinValue through GetValueOrDefault before the Shamsi
        // conversion.
        report.Dictionary.Variables["FromDate"].Value = FromDate!.GetValueOrDefault().ConvertMiladiToShamsi();
        report.Dictionary.Variables["ToDate"].Value = UntilDate!.GetValueOrDefault().ConvertMiladiToShamsi();
        // Rows are sorted by cheque receipt date. Rows without a cheque have a null key, and
        // OrderBy puts those first. The projection limits the business object registered as Items
        // to the listed fields.
        report.RegBusinessObject("Items", Result.OrderBy(a => a.Cheque?.ReceiptDate).Select(a => new { a.Date, a.Type, a.Person, a.PersonGroup, a.Price, a.Desc, a.Bank, a.ChequeNumber, a.ChequeStatus, a.ChequeReceiptDate, a.ChequeDesc }));
        report.RenderWithWpf(true);
        report.ShowWithWpf();
    }

    /// <summary>
    /// Fills only the Price cell of the grid's unbound summary row and leaves other columns
    /// unhandled. The total uses the n0 format, so prices 1200 and 3500 show as 4,700 with the
    /// culture's separator.
    /// </summary>
    private void SetSummaries(object obj)
    {
        if (obj == null) return;
        var e = (GridUnBoundRowEventsArgs)obj;
        if (e.Column.MappingName == "Price")
        {
            e.Value = $"{Result.Sum(a => a.Price):n0}";
            e.Handled = true;
        }
    }

    private async void Filter()
    {
        // Clearing first means old rows are gone while the service call is awaited.
        Result.Clear();
        // Example: with IsByReside false and FromDate/UntilDate set, FromDate and UntilDate are
        // sent as null and the range goes into ReceiptFromDate/ReceiptUntilDate.
        var request = new ExFindRequest()
        {
            BankId = Bank?.Id,
            FloatGroupId = PersonGroup?.Id,
            PersonId = Person?.Id,
            FromDate = IsByReside ? FromDate : null,
            UntilDate = IsByReside ? UntilDate : null,
            ReceiptUntilDate = IsByReside ? null : UntilDate,
            ReceiptFromDate = IsByReside ? null : FromDate
        };
        if (IsReceive)
        {
            request.ChequeStatus = GetReceiveChequeStatus(StatusIndex);
            request.ReceiveType = GetReceiveType(TxTypeIndex);
            Result.AddRange(await exchequerService.GetReceiveReport(request));
        }
        else
        {
            request.PaymentType = GetPaymentType(TxTypeIndex);
            request.ChequeStatus = GetPaymentChequeStatus(StatusIndex);
            Result.AddRange(await exchequerService.GetPaymentReport(request));
        }
        Result.Refresh();
    }

    /// <summary>
    /// Same table as GetReceiveChequeStatus except position 1, which means NotSettled for payments.
    /// Indexes outside 0–6 give null, meaning no status filter.
    /// </summary>
    private ChequeStatuses? GetPaymentChequeStatus(int statusIndex)
    {
        return statusIndex switch
        {
            0 => null,
            1 => ChequeStatuses.NotSettled,
            2 => ChequeStatuses.Spend,
            3 => ChequeStatuses.Return,
            4 => ChequeStatuses.Remove,
            5 => ChequeStatuses.SpendTheBalance,
            6 => ChequeStatuses.OnPayements,
            _ => null,
        };
    }

    private PaymentTypes? GetPaymentType(int txTypeIndex)
    {
        return txTypeIndex switch
        {
            0 => null,
            1 => PaymentTypes.Cheque,
            2 => PaymentTypes.Other,
            _ => null,
        };
    }

    private ChequeStatuses? GetReceiveChequeStatus(int statusIndex)
    {
        return statusIndex switch
        {
            0 => null,
            1 => ChequeStatuses.InSafe,
            2 => ChequeStatuses.Spend,
            3 => ChequeStatuses.Return,
            4 => ChequeStatuses.Remove,
            5 => ChequeStatuses.SpendTheBalance,
            6 => ChequeStatuses.OnPayements,
            _ => null,
        };
    }

    private ReceiveTypes? GetReceiveType(int txTypeIndex)
    {
        return txTypeIndex switch
        {
            0 => null,
            1 => ReceiveTypes.Cheque,
            2 => ReceiveTypes.CreditCard,
            3 => ReceiveTypes.Other,
            _ => null,
        };
    }

    public override bool IsRepeat => false;

    /// <summary>
    /// Returning true lets Prism reuse this instance on every navigation, so filters and results
    /// survive.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Data loads only on the first navigation. isLoaded is set after all awaits finish.
        if (!isLoaded)
        {
            // Only customer floats are loaded, so the group and person filters offer customers
            // only.
            allItemGroups = await floatService.GetFloatItemGroups(FloatTypes.Customer);
            PersonGroups.AddRange(allItemGroups
                   .Select(a => a.FloatGroup).Distinct());
            Persons.AddRange(allItemGroups
                   .Select(a => a.FloatItem).Distinct());
            Banks.AddRange((await exchequerService.GetBanks()));
            isLoaded = true;
        }
    }
}
