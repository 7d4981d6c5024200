/*
 * Drives a form for issuing goods out of warehouses: it collects rows, prices them at average cost
 * and saves them as a warehouse factor together with its accounting document. On the first
 * navigation it loads units, warehouses, leaf accounts and float data, and it switches to edit
 * mode when a "factor" parameter is passed. Rows are added through a dialog whose results come
 * back on AddSellArticleEvent, and any change to the row collection recomputes the total. Submit
 * validates the form, fetches average prices up to the factor date, then either updates the edited
 * factor or inserts a new one, and may print it. The isLoaded, awaitingArticle and isBusy flags
 * gate adding, accepting event rows and resubmitting.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Events;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class WarehouseFactorViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// All float items with their groups, filled during the first load. The Account setter
        /// filters this list, so it must be set before Account is assigned.
        /// </summary>
        private IEnumerable<FloatItemGroupDto> floatItemGroupDtos;
        /// <summary>
        /// Links between float groups and accounts, read by the Account setter to decide which
        /// floats an account requires.
        /// </summary>
        private IEnumerable<FloatGroupAccounts> floatGroupAccounts;
        /// <summary>
        /// Backing field for the factor number. It starts from the service's latest number and is
        /// incremented after each insert.
        /// </summary>
        private int uId;
        private string date;
        private string desc;
        private string serial;
        private TrUnits unit;
        private AccountDto account;
        private FloatItemGroupDto project;
        private FloatItemGroupDto costCenter;
        private FloatItemGroupDto person;
        private decimal finalPrice;
        private string finalPriceValue;
        private readonly ISellService sellService;
        private readonly IProductService productService;
        private readonly IWarehouseService warehouseService;
        private readonly ISharedAccountService accountService;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        private readonly ISharedFloatService floatService;
        private readonly IMojudiService mojudiService;
        private readonly IAvgPriceService avgPriceService;
        private bool havePersonFloat;
        private bool haveProjectFloat;
        private bool haveCostCenterFloat;
        private bool locker;
        private IEnumerable<FloatPersons> persons;
        /// <summary>
        /// True when navigation passed a "factor" parameter. Submit then updates editedFactor
        /// instead of inserting a new factor.
        /// </summary>
        private bool isEdit;
        /// <summary>
        /// Set at the end of the first OnNavigatedTo. It stops the data from loading twice, and
        /// AddArticle does nothing until it is true.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// True only while this instance's add dialog is open. HandleArticleAdded uses it to accept
        /// only rows meant for this form.
        /// </summary>
        private bool awaitingArticle;
        private SellArticleDto article;
        /// <summary>
        /// The factor being edited, taken from the navigation parameters. Submit changes its fields
        /// in place and replaces it with the saved result.
        /// </summary>
        private TrWarehouseFactors editedFactor;
        /// <summary>
        /// Guards Submit against running again while an earlier call is still awaiting its
        /// services. Every early return clears it.
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// When false, both AddArticle and EditArticle return without opening the dialog.
        /// </summary>
        private bool allowNewArticle = true;

        /// <summary>
        /// The currently selected row. EditArticle opens the dialog for this row.
        /// </summary>
        public SellArticleDto Article
        {
            get => article;
            set
            {
                SetProperty(ref article, value);
            }
        }
        public string Serial
        {
            get => serial;
            set
            {
                SetProperty(ref serial, value);
            }
        }

        public bool AllowNewArticle
        {
            get => allowNewArticle;
            set => SetProperty(ref allowNewArticle, value);
        }



        public ObservableCollection<TrUnits> Units { get; set; } = new();
        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();
        public ObservableCollection<AccountDto> Accounts { get; set; } = new();
        public ObservableCollection<FloatItemGroupDto> Projects { get; set; } = new();
        public ObservableCollection<FloatItemGroupDto> CostCenters { get; set; } = new();
        public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new();
        public ObservableCollection<SellArticleDto> Articles { get; set; } = new();
        public string FinalPriceValue
        {
            get => finalPriceValue;
            set => SetProperty(ref finalPriceValue, value);
        }
        public bool HavePersonFloat
        {
            get => havePersonFloat;
            set => SetProperty(ref havePersonFloat, value);
        }
        public bool HaveProjectFloat
        {
            get => haveProjectFloat;
            set => SetProperty(ref haveProjectFloat, value);
        }
        public bool HaveCostCenterFloat
        {
            get => haveCostCenterFloat;
            set => SetProperty(ref haveCostCenterFloat, value);
        }
        /// <summary>
        /// Total of all rows, kept in step by SetAmounts. Only a positive value rewrites the
        /// display text, so a zero or negative total leaves FinalPriceValue as it was.
        /// </summary>
        public decimal FinalPrice
        {
            get => finalPrice;
            set
            {
                SetProperty(ref finalPrice, value);

                if (value > 0)
                {
                    // The "n0" format uses the current culture's group separator and no decimals,
                    // so 1234567 shows as 1,234,567 in an invariant-style culture, followed by a
                    // currency suffix.
                    FinalPriceValue = string.Format("{0:n0}", value) + " ریال";
                }
            }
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

        /// <summary>
        /// Held as text. Submit parses it with PersianDateTime.Parse and rejects the submit if
        /// parsing throws.
        /// </summary>
        public string Date
        {
            get => date;
            set
            {
                SetProperty(ref date, value);
            }
        }
        public TrUnits Unit
        {
            get => unit;
            set => SetProperty(ref unit, value);
        }
        public AccountDto Account
        {
            get => account;
            set
            {
                SetProperty(ref account, value);

                // Choosing an account recomputes which floats it requires. Persons, Projects and
                // CostCenters are cleared and refilled with the matching items, so switching
                // accounts replaces items from earlier accounts.
                if (value != null)
                {
                    Persons.Clear();
                    Projects.Clear();
                    CostCenters.Clear();
                    // A float counts as required when any group/account link of that type points
                    // at the chosen account's Id.
                    HavePersonFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.Person);
                    HaveProjectFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.Project);
                    HaveCostCenterFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.CostCenter);

                    if (HavePersonFloat)
                    {
                        // An item is offered only if its type matches and its group is linked to
                        // the chosen account. Items of groups linked only to other accounts are
                        // left out.
                        Persons.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.Person && a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
                    }
                    if (HaveProjectFloat)
                    {
                        Projects.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.Project && a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
                    }
                    if (HaveCostCenterFloat)
                    {
                        CostCenters.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.CostCenter && a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
                    }
                }
            }
        }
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
        public FloatItemGroupDto CostCenter
        {
            get => costCenter;
            set => SetProperty(ref costCenter, value);
        }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand AddArticleCommand { get; set; }
        public DelegateCommand EditArticleCommand { get; set; }
        public DelegateCommand<SellArticleDto> RemoveArticleCommand { get; set; }

        /// <summary>
        /// Wires the commands and subscribes to added-article events. It hooks CollectionChanged so
        /// the total follows every add, remove or clear, and it defaults the date to today's short
        /// date text.
        /// </summary>
        public WarehouseFactorViewModel(
            ISellService sellService,
            IProductService productService,
            IWarehouseService warehouseService,
            ISharedAccountService accountService,
            IDialogService dialogService,
            IEventAggregator eventAggregator,
            ISharedFloatService floatService,
            IMojudiService mojudiService,
            IAvgPriceService avgPriceService)
        {
            SubmitCommand = new DelegateCommand(Submit);
            AddArticleCommand = new DelegateCommand(AddArticle);
            EditArticleCommand = new DelegateCommand(EditArticle);
            RemoveArticleCommand = new DelegateCommand<SellArticleDto>(RemoveArticle);
            this.productService = productService;
            this.warehouseService = warehouseService;
            this.accountService = accountService;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            this.floatService = floatService;
            this.mojudiService = mojudiService;
            this.avgPriceService = avgPriceService;
            this.sellService = sellService;
            // The add dialog publishes its rows on this event rather than returning them.
            // HandleArticleAdded decides whether this instance keeps them.
            eventAggregator.GetEvent<AddSellArticleEvent>().Subscribe(HandleArticleAdded);
            Articles.CollectionChanged += Articles_CollectionChanged;
            Date = DateTime.Now.ToShortDateString();
        }

        /// <summary>
        /// Removes a row only after the user confirms in a Yes/No dialog, then renumbers the
        /// remaining rows.
        /// </summary>
        private void RemoveArticle(SellArticleDto obj)
        {
            if (obj == null) return;

            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این ردیف اطمینان دارید؟", MessageButton.YesNo, (r) =>
             {
                 if (r.Result == ButtonResult.Yes)
                 {
                     Articles.Remove(obj);
                     UpdateRows();
                 }
             });
        }

        /// <summary>
        /// Renumbers rows 1..n in their current order. For example, removing row 2 of three leaves
        /// the old row 3 renumbered as 2.
        /// </summary>
        private void UpdateRows()
        {
            var fs = Articles.ToList();

            for (int i = 0; i < Articles.Count; i++)
            {
                fs[i].SellFactorArticle.Row = i + 1;
            }

            // Clearing the collection and adding the same objects back raises CollectionChanged,
            // so bound views and the total are refreshed after the renumbering.
            Articles.Clear();

            Articles.AddRange(fs);
        }

        /// <summary>
        /// Sends the selected row, its unit, warehouse and row number to the dialog. On OK it wraps
        /// the returned "editedArticle" in a new SellArticleDto and passes the old and new rows to
        /// NotifyItemUpdated.
        /// </summary>
        private void EditArticle()
        {
            if (Article == null) return;
            if (AllowNewArticle == false) return;

            var p = new DialogParameters();
            // Passing BtnToEdit as the event source means HandleArticleAdded ignores anything
            // published for this edit. The edited row comes back only through the dialog result.
            p.Add("eventSource", BuyArticleDto.EventSources.BtnToEdit);
            p.Add("units", Units.ToList());
            p.Add("defaultUnit", Article.SellFactorArticle.Unit);
            p.Add("warehouses", Warehouses.ToList());
            p.Add("defaultWarehouse", Article.SellFactorArticle.Warehouse);
            p.Add("row", Article.SellFactorArticle.Row);
            p.Add("article", Article.SellFactorArticle);
            p.Add("side", PriceSides.Sell);

            dialogService.ShowDialog(nameof(Views.AddFactorArticleDView), p, (r) =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    var newArticle = new SellArticleDto()
                    {
                        SellFactorArticle = r.Parameters.GetValue<TrSellFactorArticles>("editedArticle"),
                    };
                    Articles.NotifyItemUpdated(Article, newArticle);
                }
            });
        }

        private void Articles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetAmounts();
        }

        /// <summary>
        /// The total is the sum of each row's FinalPrice; for example, rows of 1000 and 2500 give
        /// 3500.
        /// </summary>
        private void SetAmounts()
        {
            FinalPrice = Articles.Sum(a => a.SellFactorArticle.FinalPrice);
        }

        /// <summary>
        /// Rows added through this event are marked internal. Events from other sources, or that
        /// arrive while this instance's add dialog is not open, are ignored.
        /// </summary>
        private void HandleArticleAdded(SellArticleDto obj)
        {
            if (awaitingArticle && obj.EventSource == BuyArticleDto.EventSources.BtnToAdd)
            {
                obj.IsInternal = true;
                Articles.Add(obj);
            }
        }

        /// <summary>
        /// Opens the add dialog with the next row number, Articles.Count + 1, so a form with two
        /// rows sends 3. Existing rows are sent as "preArticles" only when there are any.
        /// </summary>
        private void AddArticle()
        {
            if (AllowNewArticle == false) return;
            if (!isLoaded) return;

            var p = new DialogParameters();
            p.Add("eventSource", BuyArticleDto.EventSources.BtnToAdd);
            p.Add("units", Units.ToList());
            p.Add("defaultUnit", Unit);
            p.Add("warehouses", Warehouses.ToList());
            p.Add("row", Articles.Count + 1);
            p.Add("side", PriceSides.Sell);

            if (Articles.Any())
            {
                p.Add("preArticles", Articles.Select(a => a.SellFactorArticle).Cast<object>().ToList());
            }

            // Set before the dialog opens and cleared in its close callback, so only rows
            // published while the dialog is open reach Articles.
            awaitingArticle = true;
            dialogService.ShowDialog(nameof(Views.AddFactorArticleDView), p, (r) =>
            {
                awaitingArticle = false;
            });
        }

        /// <summary>
        /// Runs its steps in a fixed order: busy guard, checks on rows, required floats, warehouse
        /// access, date and fiscal year. It then builds the float lines, prices the rows and either
        /// updates or inserts the factor. Any failed check shows a warning and returns without
        /// saving.
        /// </summary>
        private async void Submit()
        {
            if (isBusy)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا کمی صبر کنید");
                return;
            }

            // Set before validation so that a second click during any later await is refused. Each
            // return path below resets it.
            isBusy = true;

            if (Articles.Count == 0)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون ردیف نمی تواند ثبت شود");
                isBusy = false;
                return;
            }
            if (HavePersonFloat && Person == null)
            {
                dialogService.ShowMessageDialog("هشدار", "شخص در این کدینگ نمی تواند خالی باشد");
                isBusy = false;
                return;
            }
            if (HaveCostCenterFloat && CostCenter == null)
            {
                dialogService.ShowMessageDialog("هشدار", "مرکز هزینه در این کدینگ نمی تواند خالی باشد");
                isBusy = false;
                return;
            }
            if (HaveProjectFloat && Project == null)
            {
                dialogService.ShowMessageDialog("هشدار", "پروژه در این کدینگ نمی تواند خالی باشد");
                isBusy = false;
                return;
            }

            // The per-user check only runs when at least one row's warehouse is not open to all
            // users. Once it runs it loops over every row's warehouse, skipping the open ones,
            // and the first warehouse without an access entry for the current user stops the
            // submit and names that warehouse.
            if (Articles.Any(a => !a.SellFactorArticle.Warehouse.HasAccessForAllUsers))
            {
                foreach (var warehouse in Articles.Select(a => a.SellFactorArticle.Warehouse))
                {
                    if (!warehouse.HasAccessForAllUsers && !warehouse.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id))
                    {
                        dialogService.ShowMessageDialog("هشدار", $"شما دسترسی کار با انبار {warehouse.Name} را ندارید");
                        isBusy = false;
                        return;
                    }
                }
            }

            DateTime date;
            try
            {
                // Any parse failure, of whatever kind, is caught and reported as a bad date
                // format.
                date = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
                isBusy = false;
                return;
            }
            // Both fiscal-year bounds are inclusive. A date equal to From or equal to Until is
            // accepted. A null bound is not checked.
            if ((ConstValues.SaleMali.Until != null && date > ConstValues.SaleMali.Until) || (ConstValues.SaleMali.From != null && date < ConstValues.SaleMali.From))
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
                isBusy = false;
                return;
            }

            // Float lines are built only for the floats the selected account requires. Person,
            // Project and CostCenter were already checked for null above when their flag is set, so
            // dereferencing them here relies on that order.
            List<FloatDocArticles> floats = new List<FloatDocArticles>();

            if (HavePersonFloat)
            {
                floats.Add(new FloatDocArticles() { FloatGroupId = Person.FloatGroup.Id, FloatItemId = Person.FloatItem.Id });
            }
            if (HaveProjectFloat)
            {
                floats.Add(new FloatDocArticles() { FloatGroupId = Project.FloatGroup.Id, FloatItemId = Project.FloatItem.Id });
            }
            if (HaveCostCenterFloat)
            {
                floats.Add(new FloatDocArticles() { FloatGroupId = CostCenter.FloatGroup.Id, FloatItemId = CostCenter.FloatItem.Id });
            }

            // Average prices are requested for the products of every row, computed up to the
            // factor date, and returned as a lookup by product id.
            var avgPrices = await avgPriceService.GetAvgPrices(new AvgPriceRequest()
            {
                ProductIds = Articles.Select(a => a.SellFactorArticle.ProductId),
                EndDate = date
            });

            var swfas = Articles.Select(a => new TrWarehouseFactorArticles
            {
                FinalPrice = (avgPrices.ContainsKey(a.SellFactorArticle.ProductId) ? Convert.ToDecimal(avgPrices[a.SellFactorArticle.ProductId]) : 0) * a.SellFactorArticle.Quantity,
                Warehouse = a.SellFactorArticle.Warehouse,
                Price = avgPrices.ContainsKey(a.SellFactorArticle.ProductId) ? Convert.ToDecimal(avgPrices[a.SellFactorArticle.ProductId]) : 0,
                Product = a.SellFactorArticle.Product,
                Quantity = a.SellFactorArticle.Quantity,
                Row = a.SellFactorArticle.Row,
                Unit = a.SellFactorArticle.Unit,
                UserUnit = a.SellFactorArticle.UserUnit??a.SellFactorArticle.Unit,
                UserUnitId = a.SellFactorArticle.UserUnit?.Id??a.SellFactorArticle.Unit.Id,
                Vars = a.SellFactorArticle.Vars
            }).ToList();

            // In edit mode the accounting document is updated first. If that call does not return
            // OK, the message is shown and the factor itself is not saved.
            if (isEdit)
            {
                editedFactor.WarehouseFactorArticles = swfas;
                // CustomerId comes from the selected person float item and is null when no person
                // is chosen.
                editedFactor.CustomerId = Person?.FloatItem?.Id;
                editedFactor.Date = date;
                editedFactor.UserId = ConstValues.User.Id;
                editedFactor.Serial = Serial;
                editedFactor.Desc = Desc;
                var r = await accountService.UpdateWarehouseDoc(editedFactor, Account.Account, floats);

                if (r.Status != ResponseStatus.OK)
                {
                    dialogService.ShowMessageDialog("هشدار", r.Message);
                    isBusy = false;
                    return;
                }

                // The saved factor replaces editedFactor. A confirmation is then shown and the
                // active tab is closed through CloseActiveTabEvent.
                editedFactor = sellService.UpdateWarehouseFactor(editedFactor);
                dialogService.ShowMessageDialog("پیغام", "ویرایش حواله با موفقیت انجام شد");
                eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("WarehouseFactorView");
            }
            else
            {
                // A new factor carries the form's UId and the current fiscal year id. The edit
                // branch keeps the values the edited factor already has.
                var swf = new TrWarehouseFactors
                {
                    WarehouseFactorArticles = swfas,
                    CustomerId = Person?.FloatItem?.Id,
                    Date = date,
                    UId = UId,
                    UserId = ConstValues.User.Id,
                    Serial = Serial,
                    Desc = Desc,
                    SaleMaliId = ConstValues.SaleMali.Id
                };
                try
                {
                    // An exception from the insert is shown as a warning and stops the submit
                    // before any accounting document is created.
                    swf = await sellService.InsertWarehouseFactor(swf);
                }
                catch (Exception ex)
                {
                    dialogService.ShowMessageDialog("هشدار", ex.Message);
                    isBusy = false;
                    return;
                }
                // Creates the accounting document for the saved factor. The returned document
                // supplies DocUId to the printed report.
                var accDoc = await accountService.AddWarehouseFactorDoc(swf, Account.Account, floats);

                // isPrint is read right after this call returns, so printing happens only if the
                // Yes callback has already run by then.
                bool isPrint = false;
                dialogService.ShowMessageDialog("پیغام", "حواله انبار با موفقیت ثبت شد", MessageButton.YesNo, (r) =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        isPrint = true;
                    }
                }, "چاپ و بعدی", "بعدی");

                if (isPrint)
                {

                    #region stimulsoft
                    // The report template is loaded from a relative path under Reports.
                    var fileName = @"Reports/WarehouseFactor.mrt";
                    var report = new StiReport();
                    report.Load(fileName);
                    report.Dictionary.Variables["DocUId"].Value = accDoc.UId.ToString();
                    report.Dictionary.Variables["Date"].Value = Date;
                    report.Dictionary.Variables["UId"].Value = UId.ToString();
                    report.Dictionary.Variables["Person"].Value = (Person?.FloatItem?.Name) ?? "";
                    report.Dictionary.Variables["User"].Value = ConstValues.User.Name;
                    report.Dictionary.Variables["Title"].Value = "حواله خروج از انبار";
                    // The items are taken from Articles here, which is why printing must come
                    // before Articles.Clear below.
                    report.RegBusinessObject("Items", Articles.Select(a => new
                    {
                        ProductName = a.SellFactorArticle.Product.Name,
                        Unit = a.UnitQuantityNuumber,
                        ProductUId = a.SellFactorArticle.Product.UId,
                        UnitName = a.SellFactorArticle.UserUnit?.Name ?? a.SellFactorArticle?.Unit?.Name,
                        CatName = a.SellFactorArticle.Product.Cat.Name,
                        Desc = a.SellFactorArticle.Desc
                    }));
                    report.RenderWithWpf(true);
                    report.ShowWithWpf();

                    #endregion
                }
                // After an insert the form is readied for the next factor: the number advances,
                // rows are cleared and the person is reset. Account, date, serial and description
                // are kept.
                ++UId;
                Articles.Clear();
                Person = null;
            }

            isBusy = false;
        }

        public override bool IsRepeat => false;

        /// <summary>
        /// Returning false makes Prism region navigation create a new view for each navigation
        /// request instead of reusing this one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// Loads everything once per instance; later navigations skip the block because isLoaded is
        /// already true.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (!isLoaded)
            {
                // Called without await, and its result becomes the starting factor number.
                var uid = sellService.GetLatestWarehouseFactorUId();
                var units = await productService.GetUnits();
                var warehouses = await warehouseService.GetWarehouses();
                var accounts = await accountService.GetRawAccountsWithParent(true);
                // The default account is the one selected for the cash box type.
                var account = accountService.GetSelectedAccount(SelectedAccountTypes.CashBox);
                var floatItemGroupDtos_response = await accountService.GetFloatItemGroupDtos();
                var floatGroupAccounts_response = await accountService.GetFloatGroupAccounts();
                persons = (await floatService.GetPersons()).Result;


                // Collection updates and the Account assignment run on the UI thread through the
                // dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    UId = uid;
                    Units.AddRange(units.Payload);
                    floatItemGroupDtos = floatItemGroupDtos_response.Result;
                    // Both float lists are assigned before Account below, because the Account
                    // setter queries them and they are null until now.
                    floatGroupAccounts = floatGroupAccounts_response.Result;
                    Warehouses.AddRange(warehouses.Payload);
                    // Only leaf accounts, those without children, are offered, ordered by account
                    // code.
                    Accounts.AddRange(accounts.Result.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));
                    // Assigning Account runs its setter, which fills the float lists for the cash
                    // box account. NameWithParent stays null if that account is not among the leaf
                    // accounts.
                    Account = new AccountDto
                    {
                        Account = account.Payload,
                        NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == account.Payload.Id)?.NameWithParent
                    };

                });

                Title = "حواله انبار";

                // A "factor" parameter puts the form in edit mode and copies the stored factor's
                // header and rows into the form.
                if (navigationContext.Parameters.ContainsKey("factor"))
                {
                    editedFactor = navigationContext.Parameters.GetValue<TrWarehouseFactors>("factor");
                    UId = editedFactor.UId;
                    Serial = editedFactor.Serial;
                    Desc = editedFactor.Desc;
                    Date = editedFactor.Date.ConvertMiladiToShamsi();
                    // The person is matched by CustomerId against all float items, not only the
                    // Persons list, and stays null if there is no match.
                    Person = floatItemGroupDtos.FirstOrDefault(a => a.FloatItem.Id == editedFactor.CustomerId);
                    // Stored factor rows are rebuilt as sell-article rows so the same dialog and
                    // total logic work on them. Adding them raises CollectionChanged, which
                    // recomputes the total.
                    Articles.AddRange(editedFactor.WarehouseFactorArticles.Select(a => new SellArticleDto
                    {
                        SellFactorArticle = new TrSellFactorArticles
                        {
                            Warehouse = a.Warehouse,
                            Unit = a.Unit,
                            FinalPrice = a.FinalPrice,
                            SellFactorId = a.WarehouseFactorId,
                            Row = a.Row,
                            Quantity = a.Quantity,
                            Product = a.Product,
                            ProductId = a.ProductId,
                            Price = a.Price,
                            Desc = a.Desc,
                            WarehouseId = a.WarehouseId,
                            UnitId = a.UnitId,
                            UserUnit = a.UserUnit,
                            Vars = a.Vars
                        }
                    }));
                    isEdit = true;
                    Title = $"ویرایش حواله انبار {editedFactor.UId}";
                }

                // Set last, so AddArticle stays disabled until the lists and any edited rows are
                // in place.
                isLoaded = true;
            }
        }
    }
}
