/*
 * Records returns against a sale invoice. SearchFactor loads one invoice by its plain or formal
 * number into the private sellFactor field and FactorArticles, and loads any existing return into
 * BackOfSell, whose setter copies its rows into BackArticles. The user then either builds a
 * partial return row by row through the add dialog and saves it with Submit, or returns the whole
 * invoice with WholeBack, which is refused once any return exists. Both save paths parse the
 * Persian Date, check it against the fiscal-year window and check warehouse access before writing.
 * On success they clear the invoice and both lists, so the next return starts with a new search.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Models.Dto;
using BackOfSellDto = Velviria.Modules.Trade.Data.Models.Dto.BackOfSellDto;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    /// <summary>
    /// Screen model for sale returns. The navigation hooks are empty, and IsNavigationTarget
    /// returning false makes Prism build a fresh instance on each navigation instead of reusing
    /// one.
    /// </summary>
    class BackOfSellsViewModel : ViewModelBase, INavigationAware
    {
        private int factorUId;
        private int formalFactorUId;
        #region props

        /// <summary>
        /// Rows of the return being edited. The BackOfSell setter, AddBackOfSellRow and RemoveRow
        /// change this list, and Submit saves exactly its contents.
        /// </summary>
        public ObservableCollection<TrBackOfSellArticles> BackArticles { get; set; } = new();

        /// <summary>
        /// Rows of the loaded invoice that the user picks from when adding a return row. Submit
        /// does nothing while this list is empty.
        /// </summary>
        public ObservableCollection<TrSellFactorArticles> FactorArticles { get; set; } = new();

        private readonly ISellService sellService;
        private readonly IDialogService dialogService;
        private readonly ISharedAccountService accountService;
        private readonly ISharedFloatService floatService;
        private string searchFactorStatus;
        private TrSellFactorArticles factorArticle;
        private BackOfSellDto backOfSell;
        private AccDocs preDoc;
        private AccDocs sellDoc;
        /// <summary>
        /// Invoice found by the last search, or null when none is loaded. WholeBack and
        /// AddBackOfSellRow read it, Submit takes the invoice id and marketer from it, and both
        /// save paths set it back to null.
        /// </summary>
        private SellFactorDto sellFactor;
        private TrBackOfSellArticles backArticle;
        private decimal discountAmount;
        private decimal cost;
        private decimal extra;
        private string marketer;

        public int FormalFactorUId
        {
            get => formalFactorUId;
            set => SetProperty(ref formalFactorUId, value);
        }

        public string Marketer
        {
            get => marketer;
            set => SetProperty(ref marketer, value);
        }

        public decimal DiscountAmount
        {
            get => discountAmount;
            set => SetProperty(ref discountAmount, value);
        }

        public decimal Cost
        {
            get => cost;
            set => SetProperty(ref cost, value);
        }

        public decimal Extra
        {
            get => extra;
            set => SetProperty(ref extra, value);
        }

        public TrBackOfSellArticles BackArticle
        {
            get => backArticle;
            set => SetProperty(ref backArticle, value);
        }

        /// <summary>
        /// Setting this also replaces BackArticles with the rows of the given return. Null only
        /// empties the list, which is how the save paths and a search with no prior return clear
        /// the screen.
        /// </summary>
        public BackOfSellDto BackOfSell
        {
            get => backOfSell;
            set
            {
                SetProperty(ref backOfSell, value);
                BackArticles.Clear();
                if (value != null) BackArticles.AddRange(value.BackOfSell.Articles);
            }
        }

        public TrSellFactorArticles FactorArticle
        {
            get => factorArticle;
            set => SetProperty(ref factorArticle, value);
        }

        public string SearchFactorStatus
        {
            get => searchFactorStatus;
            set => SetProperty(ref searchFactorStatus, value);
        }

        public int FactorUId
        {
            get => factorUId;
            set => SetProperty(ref factorUId, value);
        }

        /// <summary>
        /// Persian calendar date as typed. It is parsed only when saving, and a text that fails to
        /// parse stops the save with a warning.
        /// </summary>
        public string Date { get; set; }
        public DelegateCommand SearchFactorCommand { get; set; }
        /// <summary>
        /// Despite its name, this command runs AddBackOfSellRow.
        /// </summary>
        public DelegateCommand AddBackOfBuyCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand RemoveRowCommand { get; set; }
        public DelegateCommand EditRowCommand { get; set; }
        public DelegateCommand ShowBackListCommand { get; set; }
        public DelegateCommand WholeBackCommand { get; set; }

        #endregion

        public BackOfSellsViewModel(
            ISellService sellService,
            IDialogService dialogService,
            ISharedAccountService docService,
            ISharedFloatService floatService
        )
        {
            Title = "برگشت از فروش";
            SearchFactorCommand = new DelegateCommand(SearchFactor);
            AddBackOfBuyCommand = new DelegateCommand(AddBackOfSellRow);
            SubmitCommand = new DelegateCommand(Submit);
            RemoveRowCommand = new DelegateCommand(RemoveRow);
            EditRowCommand = new DelegateCommand(EditRow);
            ShowBackListCommand = new DelegateCommand(ShowBackList);
            WholeBackCommand = new DelegateCommand(WholeBack);

        this.sellService = sellService;
            this.dialogService = dialogService;
            accountService = docService;
            this.floatService = floatService;
        }

        /// <summary>
        /// Returns every row of the loaded invoice in one record. It copies the invoice's prices,
        /// tax, discount, cost and extra, so nothing has to be entered row by row.
        /// </summary>
        private async void WholeBack()
        {
            if (sellFactor == null)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور انتخاب نشده است");
                return;
            }

            // BackOfSell is non-null after a search whenever a return of any kind is already saved
            // for this invoice. A whole return is allowed only on an invoice with no return yet.
            if (BackOfSell != null)
            {
                dialogService.ShowMessageDialog("هشدار",
                    "امکان بازگشت فاکتورهایی که قبلا ردیف هایی از آن بازگشته، وجود ندارد");
                return;
            }
            
            DateTime date;
            try
            {
                // As in Submit, a bad format stops the return.
                date = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
                return;
            }

            // Same inclusive fiscal-year window as Submit. A date equal to either bound counts as
            // inside.
            if (
                (ConstValues.SaleMali.Until != null && date > ConstValues.SaleMali.Until) ||
                (ConstValues.SaleMali.From != null && date < ConstValues.SaleMali.From)
            )
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
                return;
            }
            
            // The per-user check runs only when at least one warehouse is restricted. It then
            // walks every restricted row's warehouse, so each of them needs an access entry for
            // the current user or the return stops.
            if (sellFactor.SellFactor.Articles.Any(a => !a.Warehouse.HasAccessForAllUsers))
            {
                foreach (var w in sellFactor.SellFactor.Articles.Select(a => a.Warehouse).Where(w => !w.HasAccessForAllUsers))
                {
                    if (!w.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id))
                    {
                        dialogService.ShowMessageDialog("هشدار", $"شما دسترسی کار با انبار {w.Name} را ندارید");
                        return;
                    }
                }
            }



            // One return row is built per invoice row, with its full quantity and the invoice's
            // own amounts. The row keeps the source row's Id as SellFactorArticleId so it stays
            // linked to the invoice line.
            var bos = new TrBackOfSells
            {
                Articles = sellFactor.SellFactor.Articles
                    .Select(a => new TrBackOfSellArticles
                    {
                        Avarez = a.Avarez,
                        Tax = a.Tax,
                        Discount = a.Discount,
                        FinalPrice = a.FinalPrice,
                        Quantity = a.Quantity,
                        Price = a.Price,
                        SellFactorArticleId = a.Id,
                        TotalPrice = a.TotalPrice
                    }).ToList(),
                Date = date,
                SellFactorId = sellFactor?.SellFactor.Id ?? 0,
                IsWholeBack = true,
                UserId = ConstValues.User.Id,
                Cost = sellFactor.SellFactor.Cost, 
                Discount = sellFactor.SellFactor.Discount,
                Extra = sellFactor.SellFactor.Extra,
                SaleMaliId = ConstValues.SaleMali.Id
            };
            // The marketer link is copied only when the invoice has one. Otherwise the return gets
            // no marketer record.
            if (sellFactor.SellFactor.SellFactorMarketer != null)
            {
                bos.BackOfSellMarketer = new TrBackOfSellMarketers
                {
                    MarketerGroupId = sellFactor.SellFactor.SellFactorMarketer.MarketerGroupId,
                    MarketerId = sellFactor.SellFactor.SellFactorMarketer.MarketerId
                };
            }


            // The second argument is true here and false in Submit, matching each record's
            // IsWholeBack.
            await sellService.CreateBackOfSell(bos,true);
            dialogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد");
            // This reset clears the loaded invoice, the return and both lists. The user must
            // search again before the next return.
            sellFactor = null;
            BackOfSell = null;
            FactorArticles.Clear();
            BackArticles.Clear();
            FactorUId = 0;
        }

        /// <summary>
        /// Opens the list of saved returns. Confirming a choice puts the chosen invoice number into
        /// FactorUId and reruns the search, which loads that invoice and its return.
        /// </summary>
        private void ShowBackList()
        {
            dialogService.ShowDialog("ShowBackOfSellsListDView", r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    FactorUId = r.Parameters.GetValue<int>("factorUId");
                    SearchFactorCommand.Execute();
                }
            });
        }

        private void EditRow()
        {
        }

        /// <summary>
        /// The confirmation callback removes whatever BackArticle holds when the user answers. The
        /// removal touches only the in-memory list and reaches storage only through Submit.
        /// </summary>
        private void RemoveRow()
        {
            if (BackArticle == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ ردیفی انتخاب نشده است");
                return;
            }

            dialogService.ShowMessageDialog("پیغام", "آیا از حذف این ردیف اطمینان دارید؟", 1, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    BackArticles.Remove(BackArticle);
                }
            });
        }

        List<BackOfSellDto> removedItems = new();

        /// <summary>
        /// Saves a partial return. It updates the return loaded by the search if there is one, or
        /// else creates a new one from the invoice.
        /// </summary>
        private async void Submit()
        {
            if (FactorArticles == null || FactorArticles.Count <= 0) return;
            // A whole return saved earlier blocks row-based edits. Only the whole-return path can
            // change that invoice.
            if (BackOfSell != null && BackOfSell.BackOfSell.IsWholeBack)
            {
                dialogService.ShowMessageDialog("هشدار",
                    "این فاکتور قبلا به صورت کلی برگشت خورده است، لذا امکان ثبت ردیفی برگشت از فروش وجود ندارد. برای ویرایشاین فاکتور می توانید دکمه بازگشت کامل فاکتور را بزنید");
                return;
            }

            DateTime date;
            try
            {
                // A parse failure aborts the save, as in WholeBack.
                date = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
                return;
            }

            // Both bounds are inclusive. A date equal to From or Until is accepted. A null bound
            // leaves that side open.
            if (
                (ConstValues.SaleMali.Until != null && date > ConstValues.SaleMali.Until) ||
                (ConstValues.SaleMali.From != null && date < ConstValues.SaleMali.From)
            )
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
                return;
            }

            // Each row's FinalPrice is recomputed before saving as TotalPrice minus Discount plus
            // Tax plus Avarez. For example, 1000 minus 100 plus 90 plus 0 gives 990.
            BackArticles.ToList().ForEach(a => a.FinalPrice = a.TotalPrice - a.Discount + a.Tax + a.Avarez);
            // Same rule as WholeBack. Once any row's warehouse is restricted, every restricted
            // row's warehouse must list the current user. The first warehouse without access stops
            // the save, and nothing is written.
            if (BackArticles.Any(a => !a.SellFactorArticle.Warehouse.HasAccessForAllUsers))
            {
                foreach (var w in BackArticles.Select(a => a.SellFactorArticle.Warehouse).Where(w => !w.HasAccessForAllUsers))
                {
                    if (!w.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id))
                    {
                        dialogService.ShowMessageDialog("هشدار", $"شما دسترسی کار با انبار {w.Name} را ندارید");
                        return;
                    }
                }
            }

            BackOfSellDto bos;
            // An existing return gets the current rows, date and discount, and its other fields
            // stay as loaded. A new return takes the invoice id and marketer from sellFactor, with
            // invoice id 0 when none is loaded.
            if (BackOfSell != null)
            {
                BackOfSell.BackOfSell.Articles = BackArticles.ToList();
                BackOfSell.BackOfSell.Date = date;
                BackOfSell.BackOfSell.Discount = DiscountAmount;
                await sellService.UpdateBackOfSell(BackOfSell?.BackOfSell);
                bos = BackOfSell;
            }
            else
            {
                // Unlike WholeBack, this record sets Discount from the screen's DiscountAmount and
                // leaves Cost and Extra unset.
                var newBackOfSell = new TrBackOfSells
                {
                    Articles = BackArticles.ToList(),
                    Date = date,
                    SellFactorId = sellFactor?.SellFactor.Id ?? 0,
                    IsWholeBack = false,
                    UserId = ConstValues.User.Id,
                    BackOfSellMarketer = sellFactor?.SellFactor.SellFactorMarketer != null
                        ? new() {MarketerId = sellFactor.SellFactor.SellFactorMarketer.MarketerId, MarketerGroupId = sellFactor.SellFactor.SellFactorMarketer.MarketerGroupId}
                        : null!,
                    SaleMaliId = ConstValues.SaleMali.Id,
                    Discount = DiscountAmount
                };
                await sellService.CreateBackOfSell(newBackOfSell, false);
                bos = new BackOfSellDto {BackOfSell = newBackOfSell};
            }


            // The success dialog has a print button and a plain next button. Only the Yes result
            // builds and shows the receipt, using the bos captured here.
            dialogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد", 1, async r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    var reportFile = $"Reports/SellFactor.mrt";
                    // The customer's address and contact details come from the person record and
                    // fill the receipt header.
                    var v = await floatService.GetPerson(bos.BackOfSell.SellFactor.CustomerId);
                    var report = new Stimulsoft.Report.StiReport();
                    report.Load(reportFile);

                    // Marketer and MarketerPhone are written only if the template defines them.
                    // The other variables below are set without such a check.
                    if (report.Dictionary.Variables.Contains("Marketer"))
                        report.Dictionary.Variables["Marketer"].Value = bos?.BackOfSell?.BackOfSellMarketer?.Marketer?.Name;

                    if (report.Dictionary.Variables.Contains("MarketerPhone"))
                        report.Dictionary.Variables["MarketerPhone"].Value =
                            bos?.BackOfSell?.BackOfSellMarketer?.Marketer?.Phone;

                    report.Dictionary.Variables["Deposit"].Value = "";
                    report.Dictionary.Variables["Date"].Value = Date;
                    report.Dictionary.Variables["UId"].Value = bos.BackOfSell.SellFactor.UId.ToString();
                    report.Dictionary.Variables["Person"].Value = bos.BackOfSell.SellFactor.Customer.Name;

                    // Cost, Extra and DiscountAmount are read from the screen properties when the
                    // callback runs. They are not taken from the saved record.
                    report.Dictionary.Variables["Cost"].Value = Cost.ToString();
                    report.Dictionary.Variables["Extra"].Value = Extra.ToString();
                    report.Dictionary.Variables["FactorDiscount"].Value = DiscountAmount.ToString();
                    report.Dictionary.Variables["FinalPrice"].Value = bos.FinalPrice.ToString();
                    report.Dictionary.Variables["Address"].Value = v.Address;
                    report.Dictionary.Variables["Phone"].Value = v.Phone;
                    report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                    report.Dictionary.Variables["FactorType"].Value = "رسید برگشت از فروش";
                    // The final amount is also written out in Persian words, followed by the
                    // currency word.
                    report.Dictionary.Variables["FinalPriceValue"].Value =
                        NumberToWordsLib.HumanReadableInteger.NumberToText(bos.FinalPrice,
                            NumberToWordsLib.Language.Persian) + " ریال";
                    report.Dictionary.Variables["Mobile"].Value = v.Mobile;
                    report.Dictionary.Variables["PostalCode"].Value = v.PostalCode;
                    // Each printed line's total is Quantity times Price, minus Discount, plus Tax
                    // and Avarez. For example, 3 times 200 minus 50 plus 54 plus 0 gives 604. The
                    // Tax column shows Tax and Avarez added together.
                    report.RegBusinessObject("Items", bos.BackOfSell.Articles.Select(a => new
                    {
                        Name = a.SellFactorArticle.Product.Name,
                        Price = a.Price,
                        Quantity = a.Quantity,
                        Discount = a.Discount,
                        TotalPrice = (a.Quantity * a.Price) - a.Discount + a.Tax + a.Avarez,
                        UId = a.SellFactorArticle.Product.UId,
                        Tax = a.Tax + a.Avarez
                    }));
                    report.RenderWithWpf(true);
                    report.ShowWithWpf();
                }
            }, "چاپ و بعدی", "بعدی");
            // Same reset as in WholeBack. It clears the invoice and both lists after the save.
            sellFactor = null;
            BackOfSell = null;
            FactorArticles.Clear();
            BackArticles.Clear();
            FactorUId = 0;
        }

        /// <summary>
        /// Opens the add dialog for the selected invoice row. The row the dialog returns is either
        /// added to BackArticles or merged into the row already there for that invoice line.
        /// </summary>
        private void AddBackOfSellRow()
        {
            if (FactorArticle == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ ردیف فاکتوری انتخاب نشده است");
                return;
            }

            // Both rates are looked up by key among the settings for the current fiscal year only.
            var taxRate = ConstValues.Settings.FirstOrDefault(a => a.Key.Equals("Tax") && a.SaleMaliId == ConstValues.SaleMali.Id)?.DecimalValue;
            var avarezRate = ConstValues.Settings.FirstOrDefault(a => a.Key.Equals("Avarez") && a.SaleMaliId == ConstValues.SaleMali.Id)?.DecimalValue;
            // A missing tax rate blocks adding rows only when the loaded invoice is formal.
            if (sellFactor != null && sellFactor.SellFactor.IsFormal && !taxRate.HasValue)
            {
                dialogService.ShowMessageDialog("هشدار", "تنظیمات نرخ مالیات مشخص نشده است");
                return;
            }

            // The quantity still open is the invoice row's quantity minus the quantities already
            // listed for that row. For example, 10 sold with 4 listed leaves 6, and the dialog
            // receives this figure.
            var allowedQuantity = FactorArticle.Quantity - BackArticles
                .Where(a => a.SellFactorArticleId == FactorArticle.Id).Sum(a => a.Quantity);
            var p = new DialogParameters
            {
                {"article", FactorArticle},
                {"allowedQuantity", allowedQuantity},
                {"factorUId", FactorUId}
            };
            dialogService.ShowDialog("AddBackOfSellDView", p, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    var bos = r.Parameters.GetValue<TrBackOfSellArticles>("bos");
                    // Rows match on SellFactorArticleId, so each invoice line has at most one
                    // return row. On a match, Quantity, TotalPrice, Tax and Avarez are overwritten
                    // rather than added, and Price and Discount stay as before.
                    if (BackArticles.Any(a => a.SellFactorArticleId == bos.SellFactorArticleId))
                    {
                        BackArticles[BackArticles.IndexOf(BackArticles.First(a => a.SellFactorArticleId == bos.SellFactorArticleId))]
                            .Quantity = bos.Quantity;
                        BackArticles[BackArticles.IndexOf(BackArticles.First(a => a.SellFactorArticleId == bos.SellFactorArticleId))]
                            .TotalPrice = bos.TotalPrice;
                        BackArticles[BackArticles.IndexOf(BackArticles.First(a => a.SellFactorArticleId == bos.SellFactorArticleId))]
                            .Tax = bos.Tax;
                        BackArticles[BackArticles.IndexOf(BackArticles.First(a => a.SellFactorArticleId == bos.SellFactorArticleId))]
                            .Avarez = bos.Avarez;
                        // The fields change in place on an existing item, so the collection is
                        // refreshed to redraw the grid.
                        BackArticles.Refresh();
                    }
                    else BackArticles.Add(bos);
                }
            });
        }

        /// <summary>
        /// Starts by clearing both lists and the status, so a failed search leaves an empty screen.
        /// The previously loaded sellFactor is replaced only once the lookup below runs.
        /// </summary>
        private async void SearchFactor()
        {
            FactorArticles.Clear();
            BackArticles.Clear();
            SearchFactorStatus = string.Empty;
            // Exactly one of the two numbers must be positive. The status text reports which rule
            // failed.
            if (FactorUId <= 0 && FormalFactorUId <= 0)
            {
                SearchFactorStatus = "شماره فاکتور وارد نشده است";
                return;
            }

            if (FactorUId > 0 && FormalFactorUId > 0)
            {
                SearchFactorStatus = "فقط یک شماره فاکتور می تواند مقدار بیشتر از صقر داشته باشد";
                return;
            }

            // The given number is used as both the lower and upper bound, so the query asks for
            // that single invoice. The other number's bounds are null.
            var factors = await sellService.GetAllSellFactors(new()
            {
                FromUId = FactorUId <= 0 ? null : FactorUId,
                UntilUId = FactorUId <= 0 ? null : FactorUId,
                FromFormalUId = FormalFactorUId <= 0 ? null : FormalFactorUId,
                UntilFormalUId = FormalFactorUId <= 0 ? null : FormalFactorUId
            });

            // When results exist, only an invoice whose FactorReason is None is taken. If none of
            // them qualifies, sellFactor stays null and the search reports that nothing was found.
            if (factors.Count() > 0)
            {
                sellFactor = factors?.FirstOrDefault(a => a.SellFactor.FactorReason == FactorReasons.None);
            }
            else
            {
                sellFactor = factors.FirstOrDefault();
            }

            if (sellFactor == null)
            {
                SearchFactorStatus = "فاکتور یافت نشد";
                return;
            }

            Marketer = sellFactor.SellFactor.SellFactorMarketer?.Marketer?.Name;
            FactorArticles.Clear();

            FactorArticles.AddRange(sellFactor.SellFactor.Articles);
            // Loads the saved return for this invoice, if any. Its setter fills BackArticles, so
            // editing resumes from the saved rows.
            BackOfSell = await sellService.GetBackOfSell(sellFactor.SellFactor.Id);

            // The discount shown comes from the saved return when there is one, and from the
            // invoice otherwise. Cost and Extra always come from the invoice.
            DiscountAmount = BackOfSell?.BackOfSell?.Discount ?? sellFactor.SellFactor.Discount;
            Cost = sellFactor.SellFactor.Cost;
            Extra = sellFactor.SellFactor.Extra;
        }

        /// <summary>
        /// Fixed at false for this screen.
        /// </summary>
        public override bool IsRepeat { get => false; }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
