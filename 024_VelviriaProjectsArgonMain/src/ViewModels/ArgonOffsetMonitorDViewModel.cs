/*
 * Reconciles offset records between the financial software and the platform over a
 * Persian-calendar date range. Progress lines go to MainLogs and per-record findings go to TxLogs.
 * Filter parses both date strings, loads offsets from the repository and offset invoices from the
 * service, then compares the two ID sets in both directions. Records found on both sides are
 * checked field by field through GetDifferents, and every mismatch becomes a TxLogs entry and adds
 * to a total count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Enums;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Velviria.Projects.Argon.Data.Repository.Contracts;

namespace Velviria.Projects.Argon.Main.ViewModels;

[NavPage("VelviriaCross", "فرایند بررسی خرید های پلتفرم و داریک", "فرایند بررسی خرید های پلتفرم و داریک", "sales")]
internal partial class ArgonOffsetMonitorDViewModel : BindableBase, IDialogAware
{
    #region Props
    /// <summary>
    /// Both collections are cleared at the start of each Filter run, so they show only the latest
    /// run.
    /// </summary>
    public ObservableCollection<LogModel> MainLogs { get; set; }
    public ObservableCollection<LogModel> TxLogs { get; set; }

    private string txLogSubject;
    public string TxLogSubject
    {
        get => txLogSubject;
        set => SetProperty(ref txLogSubject, value);
    }

    /// <summary>
    /// Parsed with PersianDateTime.Parse; both bounds are inclusive and only their date part is
    /// used.
    /// </summary>
    public string FromDate { get; set; }
    public string UntilDate { get; set; }

    #endregion

    #region Field

    /// <summary>
    /// Results of the latest run; invoices is a deferred Where query over the service payload, so
    /// each Count, Select and First over it re-applies the date filter.
    /// </summary>
    private IEnumerable<ArgOffsets> offsets;
    private IEnumerable<InvoiceDto> invoices;
    private readonly IArgonService argonService;
    private readonly IDialogService dialogService;
    private readonly IArgonRepo argonRepo;

    #endregion

    #region Command

    public DelegateCommand FilterCommand { get; set; }
    
    /// <summary>
    /// Each step appends a progress line; a date that fails to parse or a failed platform fetch
    /// ends the run early.
    /// </summary>
    private async void Filter()
    {
        // Cleared before parsing, so an invalid date also leaves both logs empty.
        MainLogs.Clear();
        TxLogs.Clear();

        DateTime from, until;

        // If either date fails to parse, a warning dialog is shown and the run stops before any
        // data is fetched.
        try
        {
            from = PersianDateTime.Parse(FromDate).ToDateTime();
            until = PersianDateTime.Parse(UntilDate).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
            return;
        }

        MainLogs.Add(new LogModel("آغاز فرایند"));
        MainLogs.Add(new LogModel("در حال دریافت تهاترهای نرم افزار"));

        offsets =
            await argonRepo.GetOffsets(new SellFactorFindRequest(){FromDate = from.Date, UntilDate = until.Date});

        MainLogs.Add(new LogModel($"تعداد {offsets.Count()} تهاتر در نرم افزار یافت شد"));
        MainLogs.Add(new LogModel("در حال دریافت تهاترهای پلتفرم"));

        var response =
            await argonService.GetInvoices(from, until, InvoiceTypes.Offset);
        if (response.Status != ResponseStatus.Success)
        {
            MainLogs.Add(new LogModel("خطا در دریافت تهاترهای پلتفرم"));
            return;
        }

        // Keeps only invoices whose fill date, ignoring time, falls between from and until
        // inclusive.
        invoices = response.Payload.Where(a => a.FillDateTime.Date >= from.Date && a.FillDateTime.Date <= until.Date);
        MainLogs.Add(new LogModel($"تعداد {invoices.Count()} تهاتر در پلتفرم یافت شد"));
        MainLogs.Add(new LogModel("بررسی شناسه های تهاترهای دو سامانه"));

        var platformIds = invoices.Select(a => a.Id.ToString()).ToList();
        var argonIds = offsets.Select(a => a.Serial.ToString()).ToList();

        // IDs are compared as strings; platform IDs {1,2,3} and software serials {2,3,4} give
        // differFirst {1}, differSecond {4} and differIds {1,4}.
        var differFirst = platformIds.Except(argonIds).ToList();
        var differSecond = argonIds.Except(platformIds).ToList();

        var differIds = differFirst.Union(differSecond).ToList();

        if (differIds != null && differIds.Any())
        {
            foreach (var id in differIds)
            {
                // IDs in differFirst exist only on the platform; every other ID in differIds
                // exists only in the software.
                if (differFirst.Contains(id))
                {
                    TxLogs.Add(new LogModel($"شناسه تهاتر {id} در پلتفرم وجود دارد اما در نرم افزار مالی وجود ندارد"));
                }

                else
                    TxLogs.Add(new LogModel($"شناسه تهاتر {id} در نرم افزار مالی وجود دارد اما در پلتفرم وجود ندارد"));
            }

            MainLogs.Add(new LogModel($"تعداد {differIds.Count} تهاتر وجود دارد که در یکی از سامانه ها ثبت نشده اند"));
        }

        else
        {
            MainLogs.Add(new LogModel($"تمامی شناسه ها در هر دو سامانه وجود دارند و مشترک هستند"));
        }

        MainLogs.Add(new LogModel("در حال مقایسه تمام تهاترها در دو سامانه"));

       

        var count = 0;

        // Only offsets whose serial appears on both sides reach the field comparison, which in the
        // example above means serials 2 and 3.
        foreach (var offset in offsets.Where(a => differIds == null || !differIds.Contains(a.Serial.ToString())))
        {
            // Updated for every offset so a bound label can follow progress; it is reset to empty
            // when the run ends.
            TxLogSubject = $"در حال بررسی تهاتر با شناسه {offset.Serial} ...";
            var pInvoice = invoices.First(a => a.Id == offset.Serial);
            var differs = GetDifferents(offset, pInvoice);

            if (differs.Any())
            {
                foreach (var diff in differs)
                {
                    // count grows once per differing field, not once per offset, so an offset that
                    // differs in both amount and price adds 2.
                    count++;
                    TxLogs.Add(
                        new LogModel($"تهاتر {offset.Serial}: {diff.Key} : مقدار پلتفرم: {diff.Value.argPlatformField}, مقدار داریک: {diff.Value.argField}"));
                }
            }
        }

        if (count > 0)
        {
            MainLogs.Add(new LogModel($"تعداد {count} تناقض در تهاتر های دریافتی یافت شد"));
        }
        else
        {
            MainLogs.Add(new LogModel($"هیچ تناقضی بین پلتفرم و نرم افزار یافت نشد"));
        }

        TxLogSubject = string.Empty;
        MainLogs.Add(new LogModel("پایان فرایند بررسی تهاترها در دو سامانه"));
    }

    /// <summary>
    /// Returns one entry per mismatched field, keyed by a fixed label, holding the platform value
    /// first and the software value second. An empty dictionary means the pair matches. Each label
    /// is added at most once, so Add never meets a duplicate key.
    /// </summary>
    private Dictionary<string, (string argPlatformField, string argField)> GetDifferents(ArgOffsets offset, InvoiceDto invoice)
    {
        var res = new Dictionary<string, (string argPlatformField, string argField)>();

        // Amounts are rounded to 5 decimals first, so 1.000004 and 1.000001 both become 1.00000
        // and count as equal.
        if (Math.Round(invoice.Amount,5) != Math.Round(offset.Amount, 5))
        {
            res.Add("مقدار", (invoice.Amount.ToString(), offset.Amount.ToString()));
        }

        // Dates compare as text to the second, so values that differ only in milliseconds match.
        if (invoice.FillDateTime.ToString("yyyy/MM/dd HH:mm:ss") != offset.Date.ToString("yyyy/MM/dd HH:mm:ss") )
        {
            res.Add("تاریخ", (invoice.FillDateTime.ToString("yyyy/MM/dd HH:mm:ss"), offset.Date.ToString("yyyy/MM/dd HH:mm:ss")));
        }

        // ToZero truncates at 2 decimals, so 12.349 and 12.341 both become 12.34 and match; a
        // reported mismatch shows both prices with no decimals.
        if (Math.Round(invoice.Price,2, MidpointRounding.ToZero) != Math.Round(offset.Price, 2, MidpointRounding.ToZero))
        {
            res.Add("مبلغ", (invoice.Price.ToString("N0"), offset.Price.ToString("N0")));
        }

        return res;
    }

    #endregion

    public class LogModel
    {
        public LogModel(string text)
        {
            Text = text;
            // Stamps each entry with the local time of creation as HH:mm:ss.
            Date = DateTime.Now.ToString("HH:mm:ss");
        }

        public string Text { get; set; }
        public string Date { get; set; }
    }

    #region IDialogAware

    public string Title => "فرایند بررسی خرید های پلتفرم و داریک";

    public event Action<IDialogResult> RequestClose;

    /// <summary>
    /// Closing is never blocked.
    /// </summary>
    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
    }

    #endregion
}
