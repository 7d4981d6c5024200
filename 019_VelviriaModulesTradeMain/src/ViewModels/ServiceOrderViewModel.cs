/*
 * Backs a service-invoice screen: it collects service articles for one customer, keeps running
 * totals, and saves the invoice either as a new one or as an edit of an existing one, then offers
 * printing. OnNavigatedTo loads accounts, float items and settings once, and when given a "factor"
 * parameter it switches to edit mode and fills the form from that factor. Articles come from the
 * AddServiceEvent subscription, the edit dialog and the loaded factor, and every change to the
 * Articles collection reruns SetAmounts so the totals stay in step. Submit inserts a new factor
 * and, unless it is a draft, posts an accounting document; Edit updates the accounting document
 * first for non-draft factors, then the factor itself. Both show a print-type dialog and pass the
 * choice to PrintFactor, which fills a Stimulsoft report from view-model state.
 */
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Base;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Main.Views;
using Velviria.Modules.Trade.Data.Events;
using Velviria.Core.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Modules.Trade.Data.Models.Dto;
using NumberToWordsLib;
using PersianDateTime;
using static Velviria.Libs.Data.ConstValues;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class ServiceOrderViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Lookup data filled in OnNavigatedTo. The Account setter reads both, so they must be
        /// loaded before Account is first assigned, which OnNavigatedTo does in that order.
        /// </summary>
        private IEnumerable<FloatItemGroupDto> floatItemGroupDtos;
        private IEnumerable<FloatGroupAccounts> floatGroupAccounts;
        private int uId;
        /// <summary>
        /// Starts as today's date in the Shamsi calendar, as "yyyy/MM/dd" text. Submit and Edit
        /// parse it back with PersianDateTime.Parse.
        /// </summary>
        private string date = DateTime.Now.ConvertMiladiToShamsi("yyyy/MM/dd");

        private string desc;
        private AccountDto account;
        private FloatItemGroupDto project;
        private FloatItemGroupDto costCenter;
        private FloatItemGroupDto person;
        private decimal totalPrice;
        private decimal taxes;
        private decimal finalPrice;
        private decimal totalDiscount;
        private string totalPriceValue;
        private string taxesValue;
        private string extrasValue;
        private string finalPriceValue;
        private string totalDiscountValue;
        private bool havePersonFloat;
        private bool locker;
        private string totalAvarez;
        private string totalTax;
        private IEnumerable<FloatItems> persons;
        private bool isFormal;
        private bool isEdit;
        /// <summary>
        /// Both AddArticle and EditArticle return silently while this is false.
        /// </summary>
        private bool allowNewArticle = true;
        /// <summary>
        /// Set at the end of the first OnNavigatedTo so later navigations do not load the data
        /// again or add the accounts a second time.
        /// </summary>
        private bool isLoaded;
        private ServiceOrderArticleDto article;
        /// <summary>
        /// The factor passed in through navigation. Only Edit reads it, and Edit overwrites it with
        /// the result of UpdateServiceFactor.
        /// </summary>
        private TrServiceFactors editedFactor;
        private readonly ISellService sellService;
        private readonly ISharedAccountService accountService;
        private readonly ISharedFloatService floatService;
        private readonly IDialogService dialogService;
        private bool isDateEnabled = true;
        private bool isDraft;
        private bool isCash = true;
        private readonly IEventAggregator eventAggregator;

        public bool IsDraft
        {
            get => isDraft;
            set => SetProperty(ref isDraft, value);

        }

        public bool IsEdit
        {
            get => isEdit;
            set => SetProperty(ref isEdit, value);
        }

        public bool IsCash
        {
            get => isCash;
            set => SetProperty(ref isCash, value);
        }

        public bool IsDateEnabled
        {
            get => isDateEnabled;
            set => SetProperty(ref isDateEnabled, value);
        }

        public ServiceOrderArticleDto Article
        {
            get => article;
            set => SetProperty(ref article, value);
        }

        public bool IsFormal
        {
            get => isFormal;
            set => SetProperty(ref isFormal, value);
        }

        public bool AllowNewArticle
        {
            get => allowNewArticle;
            set => SetProperty(ref allowNewArticle, value);
        }

        public string TotalPriceValue
        {
            get => totalPriceValue;
            set => SetProperty(ref totalPriceValue, value);
        }

        public string TaxesValue
        {
            get => taxesValue;
            set => SetProperty(ref taxesValue, value);
        }

        public string ExtrasValue
        {
            get => extrasValue;
            set => SetProperty(ref extrasValue, value);
        }

        public string FinalPriceValue
        {
            get => finalPriceValue;
            set => SetProperty(ref finalPriceValue, value);
        }

        public string TotalDiscountValue
        {
            get => totalDiscountValue;
            set => SetProperty(ref totalDiscountValue, value);
        }

        /// <summary>
        /// Like the other decimal totals, setting this also rewrites its display string. A positive
        /// value becomes a grouped number with the rial suffix, for example 1500000 becomes
        /// "1,500,000 ریال" under a culture that uses commas. Zero or a negative value gives an
        /// empty string.
        /// </summary>
        public decimal TotalDiscount
        {
            get => totalDiscount;
            set
            {
                SetProperty(ref totalDiscount, value);
                if (value > 0)
                {
                    TotalDiscountValue = string.Format("{0:n0}", value) + " ریال";
                    return;
                }
                TotalDiscountValue = string.Empty;
            }
        }

        public bool HavePersonFloat
        {
            get => havePersonFloat;
            set => SetProperty(ref havePersonFloat, value);
        }

        public decimal TotalPrice
        {
            get => totalPrice;
            set
            {
                SetProperty(ref totalPrice, value);
                if (value > 0)
                {
                    TotalPriceValue = string.Format("{0:n0}", value) + " ریال";
                    return;
                }
                TotalPriceValue = string.Empty;
            }
        }
        public decimal Taxes
        {
            get => taxes;
            set
            {
                SetProperty(ref taxes, value);
                if (value > 0)
                {
                    TaxesValue = string.Format("{0:n0}", value) + " ریال";
                    return;
                }
                TaxesValue = string.Empty;

            }
        }
        public decimal FinalPrice
        {
            get => finalPrice;
            set
            {
                SetProperty(ref finalPrice, value);
                if (value > 0)
                {
                    FinalPriceValue = string.Format("{0:n0}", value) + " ریال";
                    return;
                }
                FinalPriceValue = string.Empty;
            }
        }

        public string TotalTax
        {
            get => totalTax;
            set => SetProperty(ref totalTax, value);
        }

        public string TotalAvarez
        {
            get => totalAvarez;
            set => SetProperty(ref totalAvarez, value);
        }

        public string Desc
        {
            get => desc;
            set => SetProperty(ref desc, value);
        }

        public int UId
        {
            get => uId;
            set => SetProperty(ref uId, value);
        }

        public string Date
        {
            get => date;
            set => SetProperty(ref date, value);
        }

        /// <summary>
        /// Works out HavePersonFloat before storing the new value, so that "value != Account" still
        /// compares with the old account. When the account really changes and one of its float
        /// groups is of type Person, Persons is refilled with the person float items whose group is
        /// linked to that account. A null value leaves HavePersonFloat and Persons unchanged.
        /// </summary>
        public AccountDto Account
        {
            get => account;
            set
            {
                if (value is not null)
                    HavePersonFloat =
                        floatGroupAccounts.Any(a => a.AccountId == value.Account.Id &&
                                                    a.FloatGroup.FloatType == FloatTypes.Person);
                if (HavePersonFloat && value is not null && value != Account)
                {
                    Persons.Clear();
                    Persons.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.Person &&
                                                                   a.FloatGroup.GroupAccounts.Any(c =>
                                                                       c.AccountId == value.Account.Id)));
                }
                SetProperty(ref account, value);
            }
        }


        public ObservableCollection<AccountDto> Accounts { get; set; } = new();
        public FloatItemGroupDto Project
        {
            get => project;
            set => SetProperty(ref project, value);
        }
        public FloatItemGroupDto Person
        {
            get => person;
            set => SetProperty(ref person, value);
        }
        public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new();
        public ObservableCollection<ServiceOrderArticleDto> Articles { get; set; } = new();
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand EditCommand { get; set; }
        public DelegateCommand AddArticleCommand { get; set; }
        public DelegateCommand EditArticleCommand { get; set; }
        public DelegateCommand<ServiceOrderArticleDto> RemoveArticleCommand { get; set; }


        /// <summary>
        /// Rebuilds every total from the current articles. Taxes adds Tax and Avarez together,
        /// while TotalTax and TotalAvarez keep them apart. Example: articles with Tax 100/Avarez 50
        /// and Tax 200/Avarez 0 give TotalTax "300 ریال", TotalAvarez "50 ریال" and Taxes 350.
        /// </summary>
        private void SetAmounts()
        {
            TotalTax = string.Format("{0:n0}", Articles.Sum(a => a.Article.Tax)) + " ریال";
            TotalAvarez = string.Format("{0:n0}", Articles.Sum(a => a.Article.Avarez)) + " ریال";

            TotalPrice = Articles.Sum(a => a.Article.TotalPrice);
            TotalDiscount = Articles.Sum(a => a.Article.Discount);
            Taxes = Articles.Sum(a => a.Article.Tax) + Articles.Sum(a => a.Article.Avarez);
            FinalPrice = Articles.Sum(a => a.Article.FinalPrice);
        }

        /// <summary>
        /// Wires the commands and subscribes to AddServiceEvent: each published article is wrapped
        /// in a ServiceOrderArticleDto and appended. The CollectionChanged hook then makes every
        /// add, remove or clear on Articles recompute the totals.
        /// </summary>
        public ServiceOrderViewModel(ISellService sellService, ISharedAccountService accountService, ISharedFloatService floatService, IDialogService dialogService, IEventAggregator eventAggregator)
        {
            this.sellService = sellService;
            this.accountService = accountService;
            this.floatService = floatService;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            SubmitCommand = new DelegateCommand(Submit);
            AddArticleCommand = new DelegateCommand(AddArticle);
            EditArticleCommand = new DelegateCommand(EditArticle);
            RemoveArticleCommand = new DelegateCommand<ServiceOrderArticleDto>(RemoveArticle);
            EditCommand = new DelegateCommand(Edit);
            eventAggregator.GetEvent<AddServiceEvent>().Subscribe((a) =>
            {
                Articles.Add(new ServiceOrderArticleDto()
                {
                    Article = a
                });
            });

            Articles.CollectionChanged += Articles_CollectionChanged;
        }



        /// <summary>
        /// Removes the row only after the user answers Yes, then renumbers the rows that remain. A
        /// null argument does nothing.
        /// </summary>
        private void RemoveArticle(ServiceOrderArticleDto obj)
        {
            if (obj is null) return;
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این ردیف اطمینان دارید؟", MessageDialogButtons.YesNo, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    Articles.Remove(obj);
                    UpdateRows();
                }
            });
        }

        /// <summary>
        /// Renumbers rows from 1 in the current order. If row 2 of 1, 2, 3 is removed, the rows
        /// that were 1 and 3 become 1 and 2. Clearing and then adding the list back raises
        /// collection notifications so bound views show the new numbers, and each of those
        /// notifications also reruns SetAmounts.
        /// </summary>
        private void UpdateRows()
        {

            var list = Articles.ToList();
            for (var i = 0; i < Articles.Count; i++)
            {
                list[i].Article.Row = i + 1;
            }
            Articles.Clear();
            Articles.AddRange(list);
        }

        /// <summary>
        /// Opens the article dialog on the selected Article. Only a Yes result with an
        /// "editedArticle" parameter changes anything, and then the old wrapper and a new one built
        /// from that article are passed to NotifyItemUpdated. A person must be selected first.
        /// </summary>
        private void EditArticle()
        {
            if (Article is null) return;
            if (!AllowNewArticle) return;
            if (Person is null)
            {
                dialogService.ShowMessageDialog("هشدار", "شخص انتخاب نشده است", MessageDialogButtons.Ok);
                return;
            }
            IDialogParameters parameters = new DialogParameters();
            parameters.Add("row", Article.Article.Row);
            // Both "hasTax" and "isFormalFactor" get IsFormal, so tax handling in the dialog
            // follows the formal flag.
            parameters.Add("hasTax", IsFormal);
            parameters.Add("article", Article);
            parameters.Add("isFormalFactor", IsFormal);


            dialogService.ShowDialog(nameof(AddServiceArticleDView), parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    var editedArticle = r.Parameters.GetValue<TrServiceFactorArticles>("editedArticle");

                    var editedDto = new ServiceOrderArticleDto()
                    {
                        Article = editedArticle
                    };
                    Articles.NotifyItemUpdated(Article, editedDto);
                }
            });


        }

        /// <summary>
        /// Opens the same dialog for a new article with no result callback. The constructor's
        /// AddServiceEvent subscription is the path in this class that appends single new articles.
        /// </summary>
        private void AddArticle()
        {
            if (!AllowNewArticle) return;
            if (Person is null)
            {
                dialogService.ShowMessageDialog("هشدار", "شخص انتخاب نشده است", MessageDialogButtons.Ok);
                return;
            }
            IDialogParameters parameters = new DialogParameters();
            // The selected article's row, or 1 when no article is selected.
            parameters.Add("row", Article?.Article.Row ?? 1);
            parameters.Add("hasTax", IsFormal);
            parameters.Add("isFormalFactor", IsFormal);

            dialogService.ShowDialog(nameof(AddServiceArticleDView), parameters, null);
        }

        /// <summary>
        /// Saves changes to the factor loaded in OnNavigatedTo. It checks permission, that there
        /// are rows and a person, and that the date parses and falls within the fiscal year.
        /// Without the ServiceOrder_Edit permission it returns without a message.
        /// </summary>
        private async void Edit()
        {
            if (!Permissions.Contains(PermissionEnums.ServiceOrder_Edit)) return;
            if (Articles.Count == 0)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون ردیف نمی تواند ثبت شود",
                    MessageDialogButtons.Ok);
                return;
            }
            if (Person is null)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون شخص نمی تواند ثبت شود",
                    MessageDialogButtons.Ok);
                return;
            }

            DateTime tempDate;
            try
            {
                tempDate = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست",
                    MessageDialogButtons.Ok);
                return;
            }

            // Both ends of the fiscal-year range are inclusive, so a date equal to SaleMali.From
            // or SaleMali.Until is accepted.
            if (tempDate > SaleMali.Until ||
                tempDate < SaleMali.From)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست",
                    MessageDialogButtons.Ok);
                return;
            }


            var isPrint = false;
            var printType = SellPrintTypeDViewModel.PrintTypes.Default;
            // Copies the form onto the loaded factor. UId and IsDraft are not copied, so the
            // factor keeps its original number and draft status.
            editedFactor.ServiceFactorArticles =
                Articles.Select(a => a.Article)
                    .ToList();
            editedFactor.CustomerId = Person.FloatItem.Id;
            editedFactor.Date = tempDate;
            editedFactor.UserId = User.Id;
            editedFactor.IsFormal = IsFormal;
            editedFactor.FloatGroupId = Person.FloatGroup.Id;
            editedFactor.Desc = Desc;
            editedFactor.IsCash = IsFormal ? IsCash : null;
            // Draft status here comes from the loaded factor, not from the IsDraft property. For a
            // non-draft factor the accounting document is updated first, and a failed response
            // stops the method before the factor itself is saved.
            if(!editedFactor.IsDraft)
            {
                var floats = new List<FloatDocArticles>
                {
                    new FloatDocArticles()
                    {
                        FloatGroupId = Person.FloatGroup.Id,
                        FloatItemId = Person.FloatItem.Id
                    }
                };

                var response = await accountService.UpdateServiceDoc(editedFactor, Account.Account, floats);
                if (response.Status != ResponseStatus.Success)
                {
                    dialogService.ShowMessageDialog("هشدار", response.Message,
                        MessageDialogButtons.Ok);
                    return;
                }
            }


            // The returned factor replaces editedFactor and is what gets printed.
            editedFactor = sellService.UpdateServiceFactor(editedFactor);
            var parameters = new DialogParameters();
            parameters.Add("isFactor", true);
            parameters.Add("subject", "فاکتور با موفقیت ویرایش شد");
            parameters.Add("isFormalFactor", editedFactor.IsFormal);
            dialogService.ShowDialog(nameof(SellPrintTypeDView), parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    isPrint = true;
                    printType = r.Parameters.GetValue<SellPrintTypeDViewModel.PrintTypes>("printType");
                }
            });
            // isPrint and printType change only inside the dialog callback above, so the print
            // choice holds only if that callback has already run by this point.
            if (isPrint)
            {
                await PrintFactor(editedFactor, printType);
            }

            // Closes the tab whether or not the user printed.
            eventAggregator.GetEvent<CloseActiveTabEvent>().Publish(nameof(ServiceOrderView));
        }

        /// <summary>
        /// Creates a new factor after the same checks as Edit, but needs the ServiceOrder_New
        /// permission.
        /// </summary>
        private async void Submit()
        {
            if (!Permissions.Contains(PermissionEnums.ServiceOrder_New)) return;
            if (Articles.Count == 0)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون ردیف نمی تواند ثبت شود",
                    MessageDialogButtons.Ok);
                return;
            }
            if (Person is null)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون شخص نمی تواند ثبت شود",
                    MessageDialogButtons.Ok);
                return;
            }

            DateTime tempDate;
            try
            {
                tempDate = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست",
                    MessageDialogButtons.Ok);
                return;
            }

            // Rejects any date outside SaleMali. For example, a date one day after SaleMali.Until
            // is refused.
            if (tempDate > SaleMali.Until ||
                tempDate < SaleMali.From)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست",
                    MessageDialogButtons.Ok);
                return;
            }

            var floats = new List<FloatDocArticles>
            {
                new FloatDocArticles()
                {
                    FloatGroupId = Person.FloatGroup.Id,
                    FloatItemId = Person.FloatItem.Id
                }
            };

            var isPrint = false;
            var printType = SellPrintTypeDViewModel.PrintTypes.Default;

            // If another factor has taken the shown number since the form loaded, the user may
            // accept the next free number. Answering No, or a callback that has not run yet,
            // leaves isValidUId false and nothing is saved.
            var latestUId = sellService.GetLatestServiceFactorUId();
            var isValidUId = false;
            if (latestUId != UId)
                dialogService.ShowMessageDialog("هشدار",
                    $"فاکتور با شماره {UId} از قبل موجود است. آیا می خواهید این فاکتور با شماره {latestUId} ثبت شود؟",
                    MessageDialogButtons.YesNo,
                    r =>
                    {
                        if (r.Result == ButtonResult.Yes)
                        {
                            UId = latestUId;
                            isValidUId = true;
                        }
                        else
                        {
                            isValidUId = false;
                        }
                    });
            else
                isValidUId = true;
            if (!isValidUId) return;


            // IsCash is stored only for formal factors and is null otherwise. The factor carries
            // the current fiscal year id.
            var factor = new TrServiceFactors()
            {
                ServiceFactorArticles =
                    Articles.Select(a => a.Article)
                        .ToList(),
                CustomerId = Person.FloatItem.Id,
                Date = tempDate,
                UId = UId,
                UserId = User.Id,
                IsFormal = IsFormal,
                FloatGroupId = Person.FloatGroup.Id,
                Desc = Desc,
                SaleMaliId = ConstValues.SaleMali.Id,
                IsCash = IsFormal ? IsCash : null,
                IsDraft = IsDraft

            };

            // The factor is inserted first, and the accounting document is added only for
            // non-drafts, using the factor the insert returned.
            factor = await sellService.InsertServiceFactor(factor);
            if (!IsDraft)
            {
                await accountService.AddServiceDoc(factor, Account.Account, floats);
            }

            var parameters = new DialogParameters();
            parameters.Add("isFactor", true);
            parameters.Add("subject", "فاکتور با موفقیت ثبت شد");
            parameters.Add("isFormalFactor", factor.IsFormal);
            dialogService.ShowDialog(nameof(SellPrintTypeDView), parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    isPrint = true;
                    printType = r.Parameters.GetValue<SellPrintTypeDViewModel.PrintTypes>("printType");
                }
            });
            // PrintFactor reads UId, Date, Person, Desc and Articles from the view model, so it
            // must run before the reset below clears them.
            if (isPrint)
            {
                await PrintFactor(factor, printType);
            }


            // Prepares the form for the next invoice: the number moves up by one and the articles,
            // totals, person and description are cleared. Date, Account and IsFormal keep their
            // values.
            UId++;
            Articles.Clear();
            TotalDiscount = 0;
            TotalPrice = 0;
            Taxes = 0;
            FinalPrice = 0;
            Person = null;
            Desc = string.Empty;
        }

        /// <summary>
        /// Renders one of two report layouts, depending on printType. Any other print type shows
        /// nothing.
        /// </summary>
        private async Task PrintFactor(TrServiceFactors factor, SellPrintTypeDViewModel.PrintTypes printType)
        {
            var reportFile = string.Empty;

            if (printType == SellPrintTypeDViewModel.PrintTypes.Default)
            {
                reportFile = "Reports/ServiceFactor.mrt";
                // CustomerId was set from Person.FloatItem.Id, so this fetches the same person
                // that the Formal branch fetches.
                var personInfo = await floatService.GetPerson(factor.CustomerId);
                var report = new Stimulsoft.Report.StiReport();
                report.Load(reportFile);
                report.Dictionary.Variables["Date"].Value = Date;
                report.Dictionary.Variables["UId"].Value = UId.ToString();
                report.Dictionary.Variables["Person"].Value = Person.FloatItem.Name;
                // Tax shows Tax plus Avarez, as in SetAmounts. FinalPrice is printed unformatted,
                // while FinalPriceValue spells it out in Persian words.
                report.Dictionary.Variables["Tax"].Value = string.Format("{0:n0}", Taxes) + " ریال";
                report.Dictionary.Variables["FinalPrice"].Value = FinalPrice.ToString();
                report.Dictionary.Variables["Address"].Value = personInfo.Address;
                report.Dictionary.Variables["Phone"].Value = personInfo.Phone;
                report.Dictionary.Variables["CompanyName"].Value = CompanyName;
                report.Dictionary.Variables["FactorType"].Value = factor.IsDraft ? "پیش فاکتور خدمات" : "فاکتور خدمات";
                report.Dictionary.Variables["FinalPriceValue"].Value = HumanReadableInteger.NumberToText(FinalPrice, Language.Persian) + " ریال";
                report.Dictionary.Variables["Mobile"].Value = personInfo.Mobile;
                report.Dictionary.Variables["PostalCode"].Value = personInfo.PostalCode;
                report.Dictionary.Variables["FactorDesc"].Value = Desc;

                // Rows come from the Articles collection, not from the saved factor, and each
                // row's Tax again combines Tax and Avarez.
                report.RegBusinessObject("Items", Articles.Select(a =>
                    new
                    {
                        Name = a.Article.Service.Name,
                        Price = a.Article.Price.ConvertDecimalToString(),
                        Quantity =
                            $"{a.Article.Quantity.ConvertDecimalToString()} {a.Article.Service.Unit.Name}",
                        Discount = a.Article.Discount,
                        FinalPrice = a.Article.FinalPrice,
                        Uid = a.Article.Service.UId,
                        Tax = a.Article.Tax + a.Article.Avarez,
                        StartDate = a.StartDate,
                        EndDate = a.EndDate
                    }));
                report.RenderWithWpf(true);
                report.ShowWithWpf();
            }
            if (printType == SellPrintTypeDViewModel.PrintTypes.Formal)
            {
                reportFile = "Reports/FormalSellFactor.mrt";
                var personInfo = await floatService.GetPerson(Person.FloatItem.Id);
                var report = new Stimulsoft.Report.StiReport();
                report.Load(reportFile);
                report.Dictionary.Variables["UId"].Value = UId.ToString();
                report.Dictionary.Variables["Date"].Value = Date;
                report.Dictionary.Variables["TitleFactor"].Value = "فاکتور فروش رسمی";
                report.Dictionary.Variables["SellerName"].Value = CompanyName;
                // The seller detail fields are left as empty strings. Company details come from
                // the Comp* settings below, and a missing key gives null.
                report.Dictionary.Variables["SellerEghtesadiCode"].Value = "";
                report.Dictionary.Variables["SellerCodeMelli"].Value = "";
                report.Dictionary.Variables["SellerTell"].Value = "";
                report.Dictionary.Variables["SellerCodePosti"].Value = "";
                report.Dictionary.Variables["SellerBazaryab"].Value = "";
                report.Dictionary.Variables["SellerAddress"].Value = "";
                report.Dictionary.Variables["PersonName"].Value = Person.FloatItem.Name;
                report.Dictionary.Variables["PersonEcoNumber"].Value = personInfo.EcoCode;
                report.Dictionary.Variables["PersonPostalCode"].Value = personInfo.PostalCode;
                report.Dictionary.Variables["PersonNationalCode"].Value = personInfo.NationalCode;
                report.Dictionary.Variables["PersonAddress"].Value = personInfo.Address;
                report.Dictionary.Variables["PersonTell"].Value = personInfo.Phone;
                // Rounded to a whole rial before conversion to words, with halves rounded away
                // from zero. For example, 1234.5 becomes 1235.
                report.Dictionary.Variables["TotalWords"].Value = HumanReadableInteger.NumberToText(Math.Round(FinalPrice, 0, MidpointRounding.AwayFromZero), Language.Persian) + " ریال";
                report.Dictionary.Variables["CompAddress"].Value =
                    Settings.FirstOrDefault(a => a.Key == "CompAddress")?.StringValue;
                report.Dictionary.Variables["CompSabtNum"].Value =
                    Settings.FirstOrDefault(a => a.Key == "CompSabtNum")?.StringValue;
                report.Dictionary.Variables["CompPostalCode"].Value =
                    Settings.FirstOrDefault(a => a.Key == "CompPostalCode")?.StringValue;
                report.Dictionary.Variables["CompPhone"].Value =
                    Settings.FirstOrDefault(a => a.Key == "CompPhone")?.StringValue;
                report.Dictionary.Variables["CompSabt"].Value =
                    Settings.FirstOrDefault(a => a.Key == "CompSabt")?.StringValue;
                report.Dictionary.Variables["CompEcoNumber"].Value =
                    Settings.FirstOrDefault(a => a.Key == "CompEcoNumber")?.StringValue;
                report.Dictionary.Variables["CompName"].Value =
                    Settings.FirstOrDefault(a => a.Key == "CompName")?.StringValue;
                report.Dictionary.Variables["Desc"].Value = factor.Desc;

                // Unlike the Default layout, rows here come from the saved factor's articles. The
                // first value is the price after discount, TotalPrice minus Discount.
                var items = factor.ServiceFactorArticles.Select(a => new SellOrderListViewModel.InvoiceItem(
                    a.TotalPrice - a.Discount,
                    a.Discount,
                    a.FinalPrice,
                    a.Price,
                    a.Service.Name,
                    a.Quantity.ConvertDecimalToString(),
                    a.Tax + a.Avarez,
                    a.TotalPrice,
                    null,
                    a.Desc,
                    a.Service.Unit.Name)).ToList();

                // Pads the list with blank rows. With 4 items, 11 - 4 = 7 blanks are added. With
                // 14 items, 14 % 11 = 3 and 18 - 3 = 15 blanks are added, giving 29 rows. With 22
                // items the remainder is 0, so 18 blanks are added.
                var extraRow = 0;

                if (items.Count <= 11)
                {
                    extraRow = 11 - items.Count;
                }
                else
                {
                    var extraPage = items.Count % 11;
                    extraRow = 18 - extraPage;
                }

                for (var i = 0; i < extraRow; i++)
                {
                    items.Add(new SellOrderListViewModel.InvoiceItem(null, null, null, null, null, null, null, null, null, null, null));
                }



                report.RegBusinessObject("Items", items);
                report.RenderWithWpf(true);
                report.ShowWithWpf();
            }


        }


        /// <summary>
        /// Any change to Articles, including the Clear and AddRange calls in UpdateRows and Submit,
        /// recomputes the totals.
        /// </summary>
        private void Articles_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SetAmounts();
        }
        public override bool IsRepeat => false;
        /// <summary>
        /// Returning true tells Prism to reuse this instance when its view is navigated to again.
        /// With isLoaded set, a later "factor" parameter is then not read.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// Loads once: the date lock setting, the next factor number, leaf accounts sorted by code,
        /// the default service-factor account and the float lookups. Account is assigned only after
        /// the float lookups are loaded, as its setter needs them. With a "factor" parameter the
        /// form switches to edit mode.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {

            if (!isLoaded)
            {

                if ((Settings?.FirstOrDefault(a => a.Key == "DisableSellFactorDate")?.BoolValue) ?? false)
                    IsDateEnabled = false;
                UId = sellService.GetLatestServiceFactorUId();
                var accounts = await accountService.GetRawAccountsWithParent(true);
                var account = accountService.GetSelectedAccount(SelectedAccountTypes.ServiceFactor);
                floatItemGroupDtos = (await accountService.GetFloatItemGroupDtos()).Result;
                floatGroupAccounts = (await accountService.GetFloatGroupAccounts()).Result;

                persons = floatService.GetFloatItems(FloatTypes.Person);
                // Only accounts with no children are offered for selection.
                Accounts.AddRange(accounts.Result.Where(a => a.Children == null || a.Children.Count() == 0)
                    .OrderBy(a => a.Account.Code));
                Account = new AccountDto()
                {
                    Account = account.Payload,
                    NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == account.Payload.Id)?.NameWithParent

                };
                Title = "فاکتور خدمات";
                // Setting default, which the edited factor's own value replaces below when there
                // is one.
                IsFormal = Settings.FirstOrDefault(a => a.Key == "IsFormalAsDefault")?.BoolValue ?? false;
                if (navigationContext.Parameters.ContainsKey("factor"))
                {
                    editedFactor = navigationContext.Parameters.GetValue<TrServiceFactors>("factor");
                    UId = editedFactor.UId;
                    Date = editedFactor.Date.ConvertMiladiToShamsi();
                    IsFormal = editedFactor.IsFormal;
                    IsCash = editedFactor.IsCash ?? true;
                    // Articles are added in their saved row order. Each addition reruns
                    // SetAmounts.
                    Articles.AddRange(editedFactor.ServiceFactorArticles.OrderBy(a => a.Row)
                        .Select(a => new ServiceOrderArticleDto()
                        {
                            Article = a
                        }));

                    IsEdit = true;
                    Title = $"ویرایش فاکتور {editedFactor.UId}";
                    // Maps the saved customer id to its float item, then picks the first group
                    // entry for that item. If nothing matches, Person stays null, and Submit and
                    // Edit will refuse to save.
                    var person = persons.FirstOrDefault(a => a.Id == editedFactor.CustomerId);
                    Person = floatItemGroupDtos.FirstOrDefault(a => a.FloatItem.Id == person?.Id);
                    Desc = editedFactor.Desc;
                    IsDraft = editedFactor.IsDraft;

                }

                isLoaded = true;
            }

        }
    }
}
