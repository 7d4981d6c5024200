/*
 * Reconciles purchase factors from the accounting repository against platform invoices over a
 * Persian date range. Progress goes to MainLogs, and per-record findings go to TxLogs. Filter
 * parses the two dates and fetches both sides. It then matches the platform invoice Id, as a
 * string, against each factor's Serial and logs ids found on only one side. For each factor whose
 * serial is on both sides, it calls GetDifferents to compare quantity, date and price. Factors
 * with an empty Serial are dropped before any matching.
 */
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Enums;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Mapster;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Projects.Argon.Main.ViewModels
{
    partial class BuyMonitorDViewModel : BindableBase, IDialogAware
    {

        #region Params

        /// <summary>
        /// Shows the serial currently being compared and is reset to empty once the comparison loop
        /// finishes.
        /// </summary>
        private string txLogSubject;
        private IEnumerable<BuyFactorDto> buyFactors;
        private IEnumerable<InvoiceDto> invoices;

        private readonly IArgonService argonService;
        private readonly IDialogService dialogService;
        private readonly IArgonRepo argonRepo;

        #endregion

        #region Binding Fields

        public string TxLogSubject { get => txLogSubject; set => SetProperty(ref txLogSubject, value); }
        /// <summary>
        /// Persian date strings that Filter parses; they are plain auto-properties and raise no
        /// change notification.
        /// </summary>
        public string FromDate { get; set; }
        public string UntilDate { get; set; }
        public ObservableCollection<LogModel> MainLogs { get; set; }
        public ObservableCollection<LogModel> TxLogs { get; set; }

        #endregion

        #region Binding Commands

        public DelegateCommand FilterCommand { get; set; }

        private async void Filter()
        {
            DateTime from, until;
            // Stays null only if Filter returns before ID validation; the comparison loop relies
            // on it being set by then.
            List<string> differIds = null;

            // Both logs are cleared first, so every run starts empty even if date parsing then
            // fails.
            MainLogs.Clear();
            TxLogs.Clear();

            // Any exception from parsing or converting either date shows a warning and ends the
            // run before anything is fetched.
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

            #region Velviria Fetch

            MainLogs.Add(new("آغاز فرایند"));
            MainLogs.Add(new("در حال دریافت فاکتورهای نرم افزار"));

            // Both bounds are cut to their date part, so whole days are requested.
            buyFactors = await argonRepo.GetAllBuyFactors(new SellFactorFindRequest()
            {
                FromDate = from.Date,
                UntilDate = until.Date,
            });

            // A factor without a Serial cannot be matched to a platform Id, so it is removed;
            // ToList keeps later Count and loops from re-running the filter.
            buyFactors = buyFactors.Where(a => !string.IsNullOrEmpty(a.BuyFactor.Serial)).ToList();

            MainLogs.Add(new($"تعداد {buyFactors.Count()} فاکتور در نرم افزار یافت شد"));

            #endregion

            #region Platform Fetch

            MainLogs.Add(new("در حال دریافت فاکتورهای پلتفرم"));

            var response = await argonService.GetInvoices(from, until, InvoiceTypes.BuyAndSale);

            // On a non-success status the run stops after one error line, and TxLogs stays empty.
            if (response.Status != Models.Dtos.Common.Response.ResponseStatus.Success)
            {
                MainLogs.Add(new("خطا در دریافت فاکتورهای پلتفرم"));
                return;
            }

            // The platform result is filtered again to the same inclusive day range. The query
            // stays lazy, so each later Count, Select or First re-enumerates it.
            invoices = response.Payload.Where(a => a.FillDateTime.Date >= from.Date && a.FillDateTime.Date <= until.Date);

            MainLogs.Add(new($"تعداد {invoices.Count()} فاکتور در پلتفرم یافت شد"));

            #endregion

            #region ID Validation

            MainLogs.Add(new("بررسی شناسه های فاکتورهای دو سامانه"));

            // Matching is by string equality, so a Serial must equal the Id's ToString output
            // exactly.
            var invoiceIds = invoices.Select(a => a.Id.ToString()).ToList();
            var factorIds = buyFactors.Select(a => a.BuyFactor.Serial).ToList();

            // Except gives distinct set differences. For example, invoices {A,B} and factors {B,C}
            // give notInFactors {A} and notInInvoices {C}. The Union below then gives {A,C}: A is
            // logged as platform-only and C as software-only.
            var notInFactors = invoiceIds.Except(factorIds).ToList();
            var notInInvoices = factorIds.Except(invoiceIds).ToList();

            differIds = notInFactors.Union(notInInvoices).ToList();

            if (differIds != null && differIds.Any())
            {
                foreach (var differId in differIds)
                {
                    if (notInFactors.Contains(differId))
                    {
                        TxLogs.Add(new($"شناسه فاکتور {differId} در پلتفرم وجود دارد اما در نرم افزار مالی وجود ندارد"));
                    }
                    else
                    {
                        TxLogs.Add(new($"شناسه فاکتور {differId} در نرم افزار مالی وجود دارد اما در پلتفرم وجود ندارد"));
                    }
                }

                MainLogs.Add(new($"تعداد {differIds.Count} فاکتور وجود دارد که در یکی از سامانه ها ثبت نشده اند"));
            }
            else
            {
                MainLogs.Add(new("تمامی شناسه ها در هر دو سامانه وجود دارند و مشترک هستند"));
            }

            #endregion

            #region Comparing

            MainLogs.Add(new("در حال مقایسه تمام فاکتورها در دو سامانه"));

            int tx = 0;
            // Only factors whose serial exists on both sides are compared; because differIds is
            // set by now, "== false" means "not in the mismatch list".
            foreach (var factor in buyFactors.Where(a => differIds?.Contains(a.BuyFactor.Serial) == false))
            {
                TxLogSubject = $"در حال بررسی فاکتور با شناسه {factor.BuyFactor.Serial} ...";

                // This First finds a match because every remaining serial appeared in invoiceIds;
                // if several invoices share an Id, the first one is used.
                var invoice = invoices.First(a => a.Id.ToString() == factor.BuyFactor.Serial);

                var different = GetDifferents(factor, invoice);

                if (different.Any())
                {
                    foreach (var item in different)
                    {
                        // tx counts differing fields, not factors: a factor that differs in both
                        // date and price adds 2.
                        tx++;

                        // The line identifies the factor by UId, not by the Serial used for
                        // matching.
                        TxLogs.Add(new($"فاکتور {factor.BuyFactor.UId}: {item.Key} : مقدار پلتفرم: {item.Value.platformValue}, مقدار زرکام: {item.Value.velviriaValue}"));
                    }
                }
            }

            if (tx > 0)
            {
                MainLogs.Add(new($"تعداد {tx} تناقض در فاکتور های دریافتی یافت شد"));
            }
            else
            {
                MainLogs.Add(new("هیچ تناقضی بین پلتفرم و نرم افزار یافت نشد"));
            }

            TxLogSubject = string.Empty;

            #endregion

            MainLogs.Add(new("پایان فرایند بررسی فاکتورها در دو سامانه"));
        }

        /// <summary>
        /// Returns field label mapped to (platform value, local value), and is empty when nothing
        /// differs. Only the factor's first article is compared, so a factor with no articles
        /// throws from First.
        /// </summary>
        private Dictionary<string, (string platformValue, string velviriaValue)> GetDifferents(BuyFactorDto factor, InvoiceDto invoice)
        {
            var different = new Dictionary<string, (string platformValue, string velviriaValue)>();

            #region Quantity

            // Both sides are rounded to 5 decimals first, e.g. 1.234567 and 1.234571 both become
            // 1.23457 and count as equal.
            if (Math.Round(invoice.Amount,5) != Math.Round(factor.BuyFactor.BuyFactorArticles.First().Quantity,5))
            {
                different.Add("مقدار", (invoice.Amount.ToString(), factor.BuyFactor.BuyFactorArticles.First().Quantity.ToString()));
            }

            #endregion

            #region Date

            // The comparison goes through identical formatted strings, so parts finer than a
            // second are ignored.
            if (invoice.FillDateTime.ToString("yyyy/MM/dd HH:mm:ss") != factor.BuyFactor.Date.ToString("yyyy/MM/dd HH:mm:ss"))
            {
                different.Add("تاریخ", (invoice.FillDateTime.ToString("yyyy/MM/dd HH:mm:ss"), factor.BuyFactor.Date.ToString("yyyy/MM/dd HH:mm:ss")));
            }

            #endregion

            #region Price

            // The platform price is multiplied by 10, then both sides are truncated toward zero at
            // 2 decimals. For example, 1234.5678 becomes 12345.67, which equals a factor price of
            // 12345.679. The logged values are the raw, unscaled prices.
            if (Math.Round(invoice.Price * 10, 2, MidpointRounding.ToZero) != Math.Round(factor.BuyFactor.BuyFactorArticles.First().Price,2, MidpointRounding.ToZero))
            {
                different.Add("مبلغ", (invoice.Price.ToString(), factor.BuyFactor.BuyFactorArticles.First().Price.ToString()));
            }
            
            #endregion

            return different;
        }

        #endregion

        public string Title => "فرایند بررسی خرید های پلتفرم و زرکام";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog() => true; 

        public void OnDialogClosed() { }

        public void OnDialogOpened(IDialogParameters parameters) { }

        public class LogModel
        {
            /// <summary>
            /// Stamps the creation time as HH:mm:ss, so each log line shows when it was added.
            /// </summary>
            public LogModel(string text)
            {
                Text = text;
                Date = DateTime.Now.ToString("HH:mm:ss");
            }

            public string Text { get; set; }
            public string Date { get; set; }
        }
    }
}
