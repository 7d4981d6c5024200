/*
 * Prism dialog view model that lists the current user's sell factors for one date and lets the
 * cashier reprint one, remove one, or pick one to edit. Refresh parses the Date text as a Persian
 * date, loads that day's factors from the sell service, numbers them and fills SellFactors. The
 * grid's unbound summary row calls SetSummaries, which totals columns over that same collection.
 * Removal asks for confirmation, then deletes the accounting document, the factor and the grid row
 * in that order. Edit closes the dialog with a Yes result carrying the selected factor, and
 * RePrint fills a Stimulsoft receipt template and prints it.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Drawing.Printing;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class SimpleModernCashierListDViewModel : BindableBase, IDialogAware
    {
        private readonly ISellService sellService;
        private readonly IDialogService dialogService;
        private readonly ISharedFloatService floatService;
        private readonly ISharedAccountService accountService;
        /// <summary>
        /// Backing field for the grid's selected row; Edit reads the selection through SellFactor,
        /// while RePrint and RemoveFactor receive their row as a command parameter.
        /// </summary>
        private SellFactorDto sellFactor;

        private bool isBusy;
        /// <summary>
        /// Starts as today's date in the current culture's short date pattern; Refresh parses this
        /// text with PersianDateTime.Parse and shows a warning if parsing fails.
        /// </summary>
        private string date = DateTime.Now.ToShortDateString();
        public bool IsBusy { get => isBusy; set => SetProperty(ref isBusy, value); }
        /// <summary>
        /// Refresh clears and refills this collection, RemoveFactor removes single rows from it,
        /// and SetSummaries sums over whatever it currently holds.
        /// </summary>
        public ObservableCollection<SellFactorDto> SellFactors { get; set; } = new ObservableCollection<SellFactorDto>();
        public SellFactorDto SellFactor { get => sellFactor; set => SetProperty(ref sellFactor, value); }
        public string Date { get => date; set => SetProperty(ref date, value); }
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand EditCommand { get; set; }
        public DelegateCommand<SellFactorDto> RePrintCommand { get; set; }
        public DelegateCommand<SellFactorDto> RemoveFactorCommand { get; set; }
        public DelegateCommand<object> SetSummariesCommand { get; set; }

        public SimpleModernCashierListDViewModel(
            ISellService sellService,
            IDialogService dialogService,
            ISharedFloatService floatService,
            ISharedAccountService accountService)
        {
            this.sellService = sellService;
            this.dialogService = dialogService;
            this.floatService = floatService;
            this.accountService = accountService;
            RefreshCommand = new DelegateCommand(Refresh);
            EditCommand = new DelegateCommand(Edit);
            RePrintCommand = new DelegateCommand<SellFactorDto>(RePrint);
            RemoveFactorCommand = new DelegateCommand<SellFactorDto>(RemoveFactor);
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
        }

        private void SetSummaries(object obj)
        {
            // The command parameter must be a GridUnBoundRowEventsArgs; any other type makes this
            // cast throw.
            var o = (GridUnBoundRowEventsArgs)obj;
            // Only these three mapping names get a value, formatted with n0 so that 1200 and 3400
            // show as "4,600". Handled tells the grid to use that value; other columns are left
            // alone.
            if (o.Column.MappingName == "TotalDiscount")
            {
                o.Value = $"{SellFactors.Sum(a => a.TotalDiscount):n0}";
                o.Handled = true;
            }

            if (o.Column.MappingName == "SellFactor.Extra")
            {
                o.Value = $"{SellFactors.Sum(a => a.SellFactor.Extra):n0}";
                o.Handled = true;
            }

            if (o.Column.MappingName == "FinalPrice")
            {
                o.Value = $"{SellFactors.Sum(a => a.FinalPrice):n0}";
                o.Handled = true;
            }
        }

        private void RemoveFactor(SellFactorDto sellFactor)
        {
            // The permission check runs before the null check, so a user without the permission
            // gets the permission message even when no row is selected.
            if (!ConstValues.Permissions.Contains(PermissionEnums.TradeCashierRemoveSellFactor))
            {
                dialogService.ShowMessageDialog("هشدار", "شما مجوز حذف فاکتور را ندارید");
                return;
            }

            if (sellFactor == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ فاکتوری انتخاب نشده است");
                return;
            }

            // Nothing is deleted unless the user answers Yes in the Yes/No dialog.
            dialogService.ShowMessageDialog("هشدار", "از حذف این فاکتور اطمینان دارید؟", DialogResultEnums.StyleOptions.Y | DialogResultEnums.StyleOptions.N, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // The accounting document goes first, then the factor itself, and only then
                    // the visible row, so the grid reflects the removal after both service calls.
                    accountService.RemoveSellDoc(sellFactor.SellFactor);
                    sellService.RemoveSellFactor(sellFactor.SellFactor);
                    SellFactors.Remove(sellFactor);
                }
            });
        }

        private void RePrint(SellFactorDto sellFactor)
        {
            if (sellFactor == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ فاکتوری انتخاب نشده است");
                return;
            }

            Print(sellFactor.SellFactor.CashNumber, sellFactor.SellFactor);
        }

        /// <summary>
        /// The person lookup is awaited first, so the customer fields are known before the report
        /// is filled.
        /// </summary>
        private async void Print(int? cashNum, Models.Entities.TrSellFactors factor)
        {

            var now = DateTime.Now.RemoveDSTFromDateTime();
            var j = now.ToLocalTime().RemoveDSTFromDateTime();
            var time = j.TimeOfDay;
            const string reportName = "cashFactor";
            var person = await floatService.GetPerson(factor.CustomerId);
            var resource = $"Reports/{reportName}.mrt";
            var items = factor.Articles;

            var report = new StiReport();
            // Loads the template from a path relative to the working directory.
            report.Load(resource);
            // Unlimited height with grow and shrink lets the page length follow the number of
            // items instead of a fixed page size.
            report.Pages[0].UnlimitedHeight = true;
            report.Pages[0].CanGrow = true;
            report.Pages[0].CanShrink = true;

            // Takes the branch name from the first article's warehouse; it is null when there are
            // no articles or no warehouse.
            report.Dictionary.Variables["Shobe"].Value = factor.Articles.FirstOrDefault()?.Warehouse?.Name;
            report.Dictionary.Variables["FactorDate"].Value = factor.Date.ConvertMiladiToShamsi();
            report.Dictionary.Variables["FactorTime"].Value = factor.Time.ToHHMMSS();
            // UId gets an empty string for a null cash number, while Chair gets null.
            report.Dictionary.Variables["UId"].Value = cashNum.ToString();
            report.Dictionary.Variables["Chair"].Value = cashNum?.ToString();
            report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
            // With no person found this prints " - ".
            report.Dictionary.Variables["CustomerName"].Value = $"{person?.UId} - {person?.FloatItem?.Name}";
            report.Dictionary.Variables["CustomerMobile"].Value = person?.Mobile;
            report.Dictionary.Variables["CustomerAddress"].Value = person?.Address;

            // Each Key/Value entry becomes one line of the totals block, in list order; the first
            // line is the sum of the articles' TotalPrice.
            var vars = new List<object>
            {
                new
                {
                    Key = "جمع فاکتور",
                    Value = factor.Articles.Sum(a=>a.TotalPrice).ConvertDecimalToString()
                }
            };

            // Discount, shipping and tax lines appear only when their amount is positive.
            if (factor.Discount > 0)
            {
                vars.Add(new
                {
                    Key = "تخفیف",
                    Value = factor.Discount.ConvertDecimalToString()
                });
            }

            if (factor.Extra > 0)
            {
                vars.Add(new
                {
                    Key = "هزینه حمل",
                    Value = factor.Extra.ConvertDecimalToString()
                });
            }
            if (factor.Articles.Any(x => x.Tax > 0))
            {
                vars.Add(new
                {
                    Key = "مالیات",
                    Value = factor.Articles.Sum(a => a.Tax).ConvertDecimalToString()
                });
            }
            // Final amount is the article total minus discount plus extra, and tax is not added.
            // For example, 100000 + 50000 in articles, 10000 discount and 5000 extra gives 145000.
            vars.Add(new
            {
                Key = "مبلغ نهایی",
                Value = (factor.Articles.Sum(a => a.TotalPrice) - factor.Discount + factor.Extra).ConvertDecimalToString()
            });


            if (!string.IsNullOrEmpty(factor.Desc))
            {
                vars.Add(new { Key = "توضیحات", Value = factor.Desc });
            }
            // The template's item band reads this projection: product name, formatted quantity,
            // unit price and line total.
            report.RegBusinessObject("Items", items.Select(a => new
            {
                Name = a.Product.Name,
                Quantity = a.Quantity.ConvertDecimalToString(),
                Price = a.Price,
                TotalPrice = a.TotalPrice
            }));
            report.RegBusinessObject("Vars", vars);
            // The report is rendered before printing.
            report.RenderWithWpf();

            // Printing happens only when appSettings holds a non-empty CashPrinterName; otherwise
            // the report is rendered but not printed.
            var defaultPrinter = ConfigurationManager.AppSettings["CashPrinterName"];

            if (!string.IsNullOrEmpty(defaultPrinter))
            {
                var settings = new PrinterSettings { PrinterName = defaultPrinter };
                try
                {
                    // Exceptions are caught here, so a printer failure does not escape this async
                    // void method.
                    report.PrintWithWpf(false, 0, defaultPrinter);
                }
                catch (Exception e)
                {
                    var j2 = e.Message;
                }
            }
        }

        private void Edit()
        {
            if (SellFactor == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ فاکتوری انتخاب نشده است");
                return;
            }

            var param = new DialogParameters
            {
                {"factor",SellFactor }
            };
            // The caller receives the chosen factor under the key "factor" in a Yes result.
            RequestClose.Invoke(new DialogResult(ButtonResult.Yes, param));

        }

        private async void Refresh()
        {
            // IsBusy is cleared on both exits, the date-parse failure and normal completion.
            IsBusy = true;
            // The list is cleared before the date is validated, so an invalid date leaves the grid
            // empty.
            SellFactors.Clear();

            DateTime date;
            try
            {
                date = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch 
            {
                IsBusy = false;
                dialogService.ShowMessageDialog("هشدار", "تاریخ معتبر نیست");
                return;
            }

            var factors = await sellService.GetCashierSellFactors(ConstValues.User.Id, date);
            // Row numbers are 1-based and follow the order the service returned.
            factors.ForEach(a => a.Row = factors.IndexOf(a) + 1);

            SellFactors.AddRange(factors);
            SellFactors.Refresh();
            IsBusy = false;
        }

        #region DialogAware
        public string Title => "لیست فاکتورها";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }
        #endregion
    }
}
