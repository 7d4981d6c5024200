using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Enums;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Argon.Main.ViewModels
{
    // Dialog that checks the sell factors against the platform's invoices for a Persian date range,
    // as the buy monitor does for the buy factors: ids found on one side only, then the field
    // differences of the factors found on both.
    internal class SellMonitorDViewModel : BindableBase, IDialogAware
    {
        private string txLogSubject;
        private IEnumerable<ArgonSellFactorDto> sellFactors;
        private IEnumerable<InvoiceDto> invoices;

        private readonly IArgonService argonService;
        private readonly IDialogService dialogService;
        private readonly IArgonRepo argonRepo;

        public string TxLogSubject { get => txLogSubject; set => SetProperty(ref txLogSubject, value); }
        public string FromDate { get; set; }
        public string UntilDate { get; set; }
        public ObservableCollection<LogModel> MainLogs { get; set; } = new();
        public ObservableCollection<LogModel> TxLogs { get; set; } = new();
        public DelegateCommand FilterCommand { get; set; }

        public SellMonitorDViewModel(IArgonService argonService, IDialogService dialogService, IArgonRepo argonRepo)
        {
            this.argonService = argonService;
            this.dialogService = dialogService;
            this.argonRepo = argonRepo;
            FilterCommand = new DelegateCommand(Filter);
        }

        private async void Filter()
        {
            DateTime from, until;

            MainLogs.Clear();
            TxLogs.Clear();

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

            MainLogs.Add(new("آغاز فرایند"));
            MainLogs.Add(new("در حال دریافت فاکتورهای نرم افزار"));

            sellFactors = await argonRepo.GetAllSellFactors(new SellFactorFindRequest()
            {
                FromDate = from.Date,
                UntilDate = until.Date,
            });
            sellFactors = sellFactors.Where(a => !string.IsNullOrEmpty(a.SellFactor.Serial)).ToList();

            MainLogs.Add(new($"تعداد {sellFactors.Count()} فاکتور در نرم افزار یافت شد"));
            MainLogs.Add(new("در حال دریافت فاکتورهای پلتفرم"));

            var response = await argonService.GetInvoices(from, until, InvoiceTypes.BuyAndSale);
            if (response.Status != ResponseStatus.Success)
            {
                MainLogs.Add(new("خطا در دریافت فاکتورهای پلتفرم"));
                return;
            }

            invoices = response.Payload.Where(a => a.FillDateTime.Date >= from.Date && a.FillDateTime.Date <= until.Date).ToList();
            MainLogs.Add(new($"تعداد {invoices.Count()} فاکتور در پلتفرم یافت شد"));

            MainLogs.Add(new("بررسی شناسه های فاکتورهای دو سامانه"));
            var invoiceIds = invoices.Select(a => a.Id.ToString()).ToList();
            var factorIds = sellFactors.Select(a => a.SellFactor.Serial).ToList();
            var notInFactors = invoiceIds.Except(factorIds).ToList();
            var notInInvoices = factorIds.Except(invoiceIds).ToList();
            var differIds = notInFactors.Union(notInInvoices).ToList();

            if (differIds.Any())
            {
                foreach (var differId in differIds)
                {
                    if (notInFactors.Contains(differId))
                        TxLogs.Add(new($"شناسه فاکتور {differId} در پلتفرم وجود دارد اما در نرم افزار مالی وجود ندارد"));
                    else
                        TxLogs.Add(new($"شناسه فاکتور {differId} در نرم افزار مالی وجود دارد اما در پلتفرم وجود ندارد"));
                }
                MainLogs.Add(new($"تعداد {differIds.Count} فاکتور وجود دارد که در یکی از سامانه ها ثبت نشده اند"));
            }
            else
            {
                MainLogs.Add(new("تمامی شناسه ها در هر دو سامانه وجود دارند و مشترک هستند"));
            }

            MainLogs.Add(new("در حال مقایسه تمام فاکتورها در دو سامانه"));

            int tx = 0;
            foreach (var factor in sellFactors.Where(a => !differIds.Contains(a.SellFactor.Serial)))
            {
                TxLogSubject = $"در حال بررسی فاکتور با شناسه {factor.SellFactor.Serial} ...";
                var invoice = invoices.First(a => a.Id.ToString() == factor.SellFactor.Serial);
                foreach (var item in GetDifferents(factor, invoice))
                {
                    tx++;
                    TxLogs.Add(new($"فاکتور {factor.SellFactor.UId}: {item.Key} : مقدار پلتفرم: {item.Value.platformValue}, مقدار زرکام: {item.Value.velviriaValue}"));
                }
            }

            if (tx > 0)
                MainLogs.Add(new($"تعداد {tx} تناقض در فاکتور های دریافتی یافت شد"));
            else
                MainLogs.Add(new("هیچ تناقضی بین پلتفرم و نرم افزار یافت نشد"));

            TxLogSubject = string.Empty;
            MainLogs.Add(new("پایان فرایند بررسی فاکتورها در دو سامانه"));
        }

        // One entry per differing field, as (platform value, local value), on the factor's first
        // article, with the buy monitor's rounding: quantity to 5 decimals, date to the second, the
        // platform's price (in tomans) times 10 against the local price, truncated to 2 decimals.
        private Dictionary<string, (string platformValue, string velviriaValue)> GetDifferents(ArgonSellFactorDto factor, InvoiceDto invoice)
        {
            var different = new Dictionary<string, (string platformValue, string velviriaValue)>();
            var article = factor.SellFactor.Articles.First();

            if (Math.Round(invoice.Amount, 5) != Math.Round(article.Quantity, 5))
                different.Add("مقدار", (invoice.Amount.ToString(), article.Quantity.ToString()));

            if (invoice.FillDateTime.ToString("yyyy/MM/dd HH:mm:ss") != factor.SellFactor.Date.ToString("yyyy/MM/dd HH:mm:ss"))
                different.Add("تاریخ", (invoice.FillDateTime.ToString("yyyy/MM/dd HH:mm:ss"), factor.SellFactor.Date.ToString("yyyy/MM/dd HH:mm:ss")));

            if (Math.Round(invoice.Price * 10, 2, MidpointRounding.ToZero) != Math.Round(article.Price, 2, MidpointRounding.ToZero))
                different.Add("مبلغ", (invoice.Price.ToString(), article.Price.ToString()));

            return different;
        }

        public string Title => "فرایند بررسی فروش های پلتفرم و زرکام";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        public void OnDialogOpened(IDialogParameters parameters) { }

        public class LogModel
        {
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
