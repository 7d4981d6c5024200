/*
 * Backs a Prism screen that lists sales returns ("back of sell" records) loaded from ISellService.
 * Refresh and a confirmed filter do not load data themselves; they only raise a "RefreshFactors"
 * change notification, while the internal GetSellFactors and GetSellFactorsCount fetch pages and
 * totals for the stored filterRequest. The most recently fetched page is kept in factors, which is
 * also the source for the grid summary values. The selected row (BackOfSell) drives the
 * single-receipt print, and a command parameter selects the return to delete or send to the tax
 * system.
 */
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Modules.Trade.Data.Models.Dto;
using BackOfSellDto = Velviria.Modules.Trade.Data.Models.Dto.BackOfSellDto;
using Velviria.Libs.Core.Helpers;
using System.Windows;
using Prism.Commands;
using System;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Data.Extensions;
using Syncfusion.Data;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Velviria.Models.Dtos;
using Syncfusion.XlsIO;
using Velviria.Models.Enums;
using Velviria.Models.Entities;
using Syncfusion.XlsIO.XmlSerialization;
using Velviria.Models.Helpers.Extensions;
using Stimulsoft.Report;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Prism.Regions;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using NumberToWordsLib;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    /// <summary>
    /// IsNavigationTarget always returns true, so Prism reuses one instance, and filterRequest and
    /// factors survive navigating away and back; both navigation handlers are empty.
    /// </summary>
    internal class BackOfSellListViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Each command maps one-to-one onto a private handler; the three services are the only
        /// external dependencies used below.
        /// </summary>
        public BackOfSellListViewModel(ISellService sellService, ISharedFloatService floatService, IDialogService dialogService)
        {
            RefreshCommand = new DelegateCommand(Refresh);
            PrintCommand = new DelegateCommand(Print);
            FilterFactorsCommand = new DelegateCommand(FilterFactors);
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
            RemoveFactorCommand = new DelegateCommand<BackOfSellDto>(RemoveFactor);
            SendToTaxCommand = new DelegateCommand<BackOfSellDto>(SendToTax);
            this.sellService = sellService;
            this.floatService = floatService;
            this.dialogService = dialogService;
            Title = "لیست برگشت از فروش";
        }
        private BackOfSellDto backOfSell;
        /// <summary>
        /// The grid's selected return; Print does nothing while it is null.
        /// </summary>
        public BackOfSellDto BackOfSell
        {
            get { return backOfSell; }
            set { SetProperty(ref backOfSell, value); }
        }


        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand PrintCommand { get; set; }
        public DelegateCommand FilterFactorsCommand { get; set; }
        public DelegateCommand<object> SetSummariesCommand { get; set; }
        public DelegateCommand<BackOfSellDto> RemoveFactorCommand { get; set; }

        public DelegateCommand<BackOfSellDto> SendToTaxCommand { get; set; }
        private readonly ISellService sellService;
        private readonly ISharedFloatService floatService;
        private readonly IDialogService dialogService;
        /// <summary>
        /// Holds only the last page returned by GetSellFactors, so SetSummaries totals that page,
        /// not every matching return.
        /// </summary>
        private List<BackOfSellDto> factors = new List<BackOfSellDto>();
        /// <summary>
        /// Stays null until the filter dialog closes with Yes or Retry; while null, GetSellFactors
        /// sends an unfiltered request and GetSellFactorsCount passes null to the service.
        /// </summary>
        private SellFactorFindRequest filterRequest;
        /// <summary>
        /// Nothing in this class fills this collection; RemoveFactor only removes the deleted row
        /// from it.
        /// </summary>
        public ObservableCollection<BackOfSellDto> BackOfSells { get; set; } = new ObservableCollection<BackOfSellDto>();

        /// <summary>
        /// Sending a return is allowed only when the original sale has tax records, the record with
        /// the highest Row has a StatusDate and that record IsSuccess; each failed check shows a
        /// warning and stops.
        /// </summary>
        private async void SendToTax(BackOfSellDto bos)
        {
            if (bos == null)
                return;
            IEnumerable<TrTaxFactors> l = await sellService.GetSellTaxFactors(bos.BackOfSell.SellFactorId);
            if (l == null || !l.Any())
            {
                dialogService.ShowMessageDialog("هشدار", $"برای ارسال برگشت از فروش صورتحساب به سامانه مودیان، صورتحساب اصلی باید ارسال شده باشد");
                return;
            }
            // Only the latest submission counts: if Row 1 succeeded but Row 2 failed, the failed
            // Row 2 decides and the return is blocked.
            TrTaxFactors f = l.MaxBy(a => a.Row);
            if (f == null)
            {
                dialogService.ShowMessageDialog("هشدار", $"برای ارسال برگشت از فروش صورتحساب به سامانه مودیان، صورتحساب اصلی باید ارسال شده باشد");
                return;
            }
            if (!f.StatusDate.HasValue)
            {
                dialogService.ShowMessageDialog("هشدار", $"وضعیت آخرین صورتحساب ارسال شده تعیین نشده است");
                return;
            }
            if (!f.IsSuccess)
            {
                dialogService.ShowMessageDialog("هشدار", $"وضعیت آخرین صورتحساب ارسال شده موفقیت آمیز نیست. به همین دلیل نمی توان صورتحساب برگشت از فروش را به سامانه مودیان ارسال نمود");
                return;
            }
            List<SellFactorDto> result = await sellService.GetSellFactors(new List<int> { bos.BackOfSell.SellFactorId }, false);
            List<TrSellFactors> factors = result.Select(a => a.SellFactor).ToList();
            // The dialog receives the original sale's factor, an isBack flag set to true and the
            // return itself, under these exact keys.
            DialogParameters param = new DialogParameters();
            param.Add("factors", factors);
            param.Add("isBack", true);
            param.Add("backOfSells", new List<TrBackOfSells> { bos.BackOfSell });
            dialogService.ShowDialog("SendFactorsToTaxDView", param, null);
        }

        /// <summary>
        /// The delete goes ahead only if the current user may use every restricted warehouse
        /// touched by the return's articles; warehouses open to all users are skipped.
        /// </summary>
        private void RemoveFactor(BackOfSellDto obj)
        {
            if (obj == null)
                return;
            if (obj.BackOfSell.Articles.Any(a => !a.SellFactorArticle.Warehouse.HasAccessForAllUsers))
            {
                foreach (var i in obj.BackOfSell.Articles.Select(a => a.SellFactorArticle.Warehouse).Where(a => !a.HasAccessForAllUsers))
                {
                    // The first restricted warehouse without an access entry for
                    // ConstValues.User.Id aborts the delete. With articles in open warehouse A and
                    // restricted warehouse B lacking the user, the message names B and nothing is
                    // removed.
                    if (!i.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id))
                    {
                        dialogService.ShowMessageDialog("هشدار", $"شما دسترسی کار با انبار {i.Name} را ندارید");
                        return;
                    }
                }
            }
            // Removal happens only inside the callback when the user answers Yes; No leaves both
            // the service and the list untouched.
            dialogService.ShowMessageDialog("هشدار", $"آیا از حذف برگشت از فروش {obj.BackOfSell.SellFactor.UId} اطمینان دارید؟", MessageButtons.YesNo, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // The row leaves the list and success is reported only after the service
                    // call completes without error.
                    sellService.RemoveBackOfSell(obj.BackOfSell);
                    BackOfSells.Remove(obj);
                    dialogService.ShowMessageDialog("پیغام", "حذف برگشت از فروش با موفقیت انجام شد");
                }
            });
        }
        /// <summary>
        /// Fills the unbound summary row of the grid: for the five money columns it writes the sum
        /// over factors and sets Handled, and any other column keeps the grid's own value.
        /// </summary>
        private void SetSummaries(object obj)
        {
            if (obj == null)
                return;
            var e = obj as GridUnBoundRowEventsArgs;
            if (e.Column.MappingName == "TotalPrice")
            {
                // The "n0" format rounds to whole numbers with group separators, e.g. 1234567.4 is
                // shown as 1,234,567 (separator per current culture).
                e.Value = string.Format("{0:n0}", factors.Sum(a => a.TotalPrice));
                e.Handled = true;
            }
            else if (e.Column.MappingName == "FinalPrice")
            {
                e.Value = string.Format("{0:n0}", factors.Sum(a => a.FinalPrice));
                e.Handled = true;
            }
            else if (e.Column.MappingName == "BackOfSell.Discount")
            {
                e.Value = string.Format("{0:n0}", factors.Sum(a => a.BackOfSell.Discount));
                e.Handled = true;
            }
            else if (e.Column.MappingName == "BackOfSell.Cost")
            {
                e.Value = string.Format("{0:n0}", factors.Sum(a => a.BackOfSell.Cost));
                e.Handled = true;
            }
            else if (e.Column.MappingName == "BackOfSell.Extra")
            {
                e.Value = string.Format("{0:n0}", factors.Sum(a => a.BackOfSell.Extra));
                e.Handled = true;
            }
        }
        /// <summary>
        /// The filter dialog has two outcomes: Yes stores the request and triggers a list refresh;
        /// Retry stores it and prints the per-customer summary instead.
        /// </summary>
        private void FilterFactors()
        {
            dialogService.ShowDialog("FactorFilterDView", r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    filterRequest = r.Parameters.GetValue<SellFactorFindRequest>("request");
                    RaisePropertyChanged("RefreshFactors");
                }
                else if (r.Result == ButtonResult.Retry)
                {
                    filterRequest = r.Parameters.GetValue<SellFactorFindRequest>("request");
                    // Passing skip 0 and take int.MaxValue fetches every matching return, and
                    // because GetSellFactors refills factors, later summary values cover this full
                    // set.
                    IEnumerable<BackOfSellDto> result = GetSellFactors(0, int.MaxValue);
                    PrintTotalItems(result);
                }
            });
        }
        /// <summary>
        /// Builds the per-customer summary report for the current filterRequest, which
        /// FilterFactors has just set; a missing bound date is written as an empty string, and
        /// others are converted to Shamsi yyyy/MM/dd.
        /// </summary>
        private void PrintTotalItems(IEnumerable<BackOfSellDto> result)
        {

            string reportFile = $"Reports/CustomerSellReport.mrt";
            StiReport report = new StiReport();
            report.Load(reportFile);
            report.Dictionary.Variables["Subject"].Value = "گزارش سرجمع برگشت از فروش مشتریان";
            report.Dictionary.Variables["FromDate"].Value = filterRequest.FromDate.HasValue ? filterRequest.FromDate.Value.ConvertMiladiToShamsi("yyyy/MM/dd") : "";
            report.Dictionary.Variables["Date"].Value = DateTime.Now.ConvertMiladiToShamsi("yyyy/MM/dd");
            report.Dictionary.Variables["UntilDate"].Value = filterRequest.UntilDate.HasValue ? filterRequest.UntilDate.Value.ConvertMiladiToShamsi("yyyy/MM/dd") : "";
            report.Dictionary.Variables["UntilDate"].Value = filterRequest.UntilDate.HasValue ? filterRequest.UntilDate.Value.ConvertMiladiToShamsi("yyyy/MM/dd") : "";
            report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
            // Returns are grouped by their sale's Customer. For three returns of one customer with
            // FinalPrice 100, 200 and 300, the row has Count 3 and FinalPrice 600, formatted by
            // ToStringNumber.
            var items = (from i in result
                         group i by i.BackOfSell.SellFactor.Customer into grp
                         select new
                         {
                             Code = grp.Key.Person.UId,
                             FinalPrice = grp.Sum(x => x.FinalPrice).ToStringNumber(),
                             Discounts = grp.Sum(x => x.BackOfSell.Articles.Sum(z => z.Discount)),
                             Taxes = grp.Sum(x => x.BackOfSell.Articles.Sum(z => z.Tax)) + grp.Sum(x => x.BackOfSell.Articles.Sum(z => z.Avarez)),
                             ItemsPrice = grp.Sum(x => x.BackOfSell.Articles.Sum(c => c.TotalPrice)),
                             Count = grp.Count(),
                             Name = grp.Key.Name,
                         }
                            ).ToList();
            report.RegBusinessObject("Items", items);
            report.RenderWithWpf();
            report.ShowWithWpf();
        }

        /// <summary>
        /// Blocks on the async service call via RunSync and writes Skip and Take into the stored
        /// filterRequest itself, so the saved filter carries the last paging values. For example,
        /// skip 20 with take 10 requests the third page of ten.
        /// </summary>
        internal IEnumerable<BackOfSellDto> GetSellFactors(int skip, int take)
        {
            IEnumerable<BackOfSellDto> result = AsyncHelpers.RunSync(() =>
            {
                if (filterRequest is not null)
                {
                    filterRequest.Skip = skip;
                    filterRequest.Take = take;
                    return sellService.GetBackOfSells(filterRequest);
                }
                return sellService.GetBackOfSells(new SellFactorFindRequest { Skip = skip, Take = take });
            });
            // The returned list is factors itself, so a caller holding it sees its contents
            // replaced on the next call.
            factors.Clear();
            factors.AddRange(result);
            return factors;
        }

        /// <summary>
        /// Prints a receipt for the selected return using the sale invoice template; the customer's
        /// address, phone, mobile and postal code come from a separate person lookup.
        /// </summary>
        private async void Print()
        {
            if (BackOfSell == null)
                return;
            string reportFile = $"Reports/SellFactor.mrt";
            var person = await floatService.GetPerson(BackOfSell.BackOfSell.SellFactor.CustomerId);

            StiReport report = new StiReport();
            report.Load(reportFile);
            // Marketer fields are filled only when the template defines those variables; the
            // remaining variables are set without that check.
            if (report.Dictionary.Variables.Contains("Marketer"))
            {
                report.Dictionary.Variables["Marketer"].Value = BackOfSell?.BackOfSell?.BackOfSellMarketer?.Marketer?.Name;
            }
            if (report.Dictionary.Variables.Contains("MarketerPhone"))
            {
                report.Dictionary.Variables["MarketerPhone"].Value = BackOfSell?.BackOfSell?.BackOfSellMarketer?.Marketer?.Phone;
            }
            report.Dictionary.Variables["Deposit"].Value = "";
            report.Dictionary.Variables["Date"].Value = BackOfSell.Date;
            report.Dictionary.Variables["UId"].Value = BackOfSell.BackOfSell.SellFactor.UId.ToString();
            report.Dictionary.Variables["Person"].Value = BackOfSell.BackOfSell.SellFactor.Customer.Name;
            report.Dictionary.Variables["Cost"].Value = BackOfSell.BackOfSell.Cost.ToString();
            report.Dictionary.Variables["Extra"].Value = BackOfSell.BackOfSell.Extra.ToString();
            report.Dictionary.Variables["FactorDiscount"].Value = BackOfSell.BackOfSell.Discount.ToString();
            report.Dictionary.Variables["FinalPrice"].Value = BackOfSell.FinalPrice.ToString();
            report.Dictionary.Variables["Address"].Value = person.Address;
            report.Dictionary.Variables["Phone"].Value = person.Phone;
            report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
            report.Dictionary.Variables["FactorType"].Value = "رسید برگشت از فروش";
            // The final price is also written out in Persian words, followed by the rial unit.
            report.Dictionary.Variables["FinalPriceValue"].Value = HumanReadableInteger.NumberToText(BackOfSell.FinalPrice, Language.Persian) + " ریال";
            report.Dictionary.Variables["Mobile"].Value = person.Mobile;
            report.Dictionary.Variables["PostalCode"].Value = person.PostalCode;
            var items = BackOfSell.BackOfSell.Articles.Select(a => new
            {
                a.SellFactorArticle.Product.Name,
                a.Price,
                a.Quantity,
                a.Discount,
                TotalPrice = a.Quantity * a.Price - a.Discount + a.Tax + a.Avarez,
                UId = a.SellFactorArticle.Product.UId,
                Taxes = a.Tax + a.Avarez,
            });
            report.RegBusinessObject("Items", items);
            report.RenderWithWpf();
            report.ShowWithWpf();
        }

        /// <summary>
        /// Loading is left to whoever handles the "RefreshFactors" notification; this method only
        /// raises it.
        /// </summary>
        private async void Refresh()
        {
            RaisePropertyChanged("RefreshFactors");
        }

        public override bool IsRepeat => false;

        public bool IsNavigationTarget(NavigationContext navigationContext)
            => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Counts with the same filterRequest as the paged fetch, which may be null when no filter
        /// has been applied.
        /// </summary>
        internal int GetSellFactorsCount() => sellService.GetAllBackSellCount(filterRequest);
    }
}
