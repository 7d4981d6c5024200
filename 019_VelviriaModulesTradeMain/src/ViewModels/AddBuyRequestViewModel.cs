/*
 * Drives a form that builds a buy request from article rows and saves it through the buy service.
 * On first navigation it loads the next request number and the unit, price type, warehouse and
 * person lists. It can also seed rows from a request passed in. New rows arrive from a dialog
 * through an event subscription, and edited rows come back through the same dialog's callback. Any
 * change to the row list, the header discount, cost or extra recomputes the totals. Submit checks
 * rows, warehouse, validity days, role credit and fiscal-year date before inserting, then
 * publishes the saved request and clears the form for the next number.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Modules.Trade.Data.Events;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using PersianDateTime;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class AddBuyRequestViewModel : ViewModelBase, INavigationAware
    {
        private int uId;
        public int UId { get => uId; set => SetProperty(ref uId, value, nameof(UId)); }
        private string date;
        public string Date { get => date; set => SetProperty(ref date, value, nameof(Date)); }
        private string desc;
        public string Desc { get => desc; set => SetProperty(ref desc, value, nameof(Desc)); }
        private TrUnits unit;
        public TrUnits Unit { get => unit; set => SetProperty(ref unit, value, nameof(Unit)); }
        private TrPriceTypes priceType;
        public TrPriceTypes PriceType { get => priceType; set => SetProperty(ref priceType, value, nameof(PriceType)); }
        private TrWarehouses warehouse;
        public TrWarehouses Warehouse { get => warehouse; set => SetProperty(ref warehouse, value, nameof(Warehouse)); }
        private decimal discountPercent;
        private decimal discountAmount;
        private decimal cost;
        private decimal extra;
        private decimal totalPrice;
        private decimal taxes;
        private decimal extras;
        private decimal finalPrice;
        private decimal totalDiscount;
        /// <summary>
        /// The string properties below hold money totals for display, formatted with thousands
        /// separators and a currency suffix; each is only rewritten when its decimal counterpart is
        /// set to a value above zero.
        /// </summary>
        private string totalPriceValue;
        public string TotalPriceValue { get => totalPriceValue; set => SetProperty(ref totalPriceValue, value, nameof(TotalPriceValue)); }
        private string taxesValue;
        public string TaxesValue { get => taxesValue; set => SetProperty(ref taxesValue, value, nameof(TaxesValue)); }
        private string extrasValue;
        public string ExtrasValue { get => extrasValue; set => SetProperty(ref extrasValue, value, nameof(ExtrasValue)); }
        private string finalPriceValue;
        public string FinalPriceValue { get => finalPriceValue; set => SetProperty(ref finalPriceValue, value, nameof(FinalPriceValue)); }
        private string totalDiscountValue;
        public string TotalDiscountValue { get => totalDiscountValue; set => SetProperty(ref totalDiscountValue, value, nameof(TotalDiscountValue)); }
        public decimal TotalDiscount { get => totalDiscount; set { SetProperty(ref totalDiscount, value, nameof(TotalDiscount)); if (value > 0) TotalDiscountValue = $"{value:n0}" + " ریال"; } }
        private bool havePersonFloat;
        public bool HavePersonFloat { get => havePersonFloat; set => SetProperty(ref havePersonFloat, value, nameof(HavePersonFloat)); }
        private bool haveProjectFloat;
        public bool HaveProjectFloat { get => haveProjectFloat; set => SetProperty(ref haveProjectFloat, value, nameof(HaveProjectFloat)); }
        private bool haveCostCenterFloat;
        public bool HaveCostCenterFloat { get => haveCostCenterFloat; set => SetProperty(ref haveCostCenterFloat, value, nameof(HaveCostCenterFloat)); }
        public decimal TotalPrice { get => totalPrice; set { SetProperty(ref totalPrice, value, nameof(TotalPrice)); if (value > 0) TotalPriceValue = $"{value:n0}" + " ریال"; } }
        public decimal Taxes { get => taxes; set { SetProperty(ref taxes, value, nameof(Taxes)); if(value>0) TaxesValue = $"{value:n0}" + " ریال"; } }
        public decimal Extras { get => extras; set { SetProperty(ref extras, value, nameof(Extras)); if(value>0) ExtrasValue = $"{value:n0}" + " ریال"; } }
        public decimal FinalPrice { get => finalPrice; set { SetProperty(ref finalPrice, value, nameof(FinalPrice)); if (value > 0) FinalPriceValue = $"{value:n0}" + " ریال"; } }
        
        /// <summary>
        /// Setting the percent derives the amount through SetDiscounts(false), which sets
        /// DiscountAmount; the locker flag stops that inner setter from deriving the percent back.
        /// Example: with TotalPrice 2,000,000 and a percent of 10, DiscountAmount becomes 200,000.
        /// </summary>
        public decimal DiscountPercent { get => discountPercent; set { SetProperty(ref discountPercent, value, nameof(DiscountPercent)); SetDiscounts(false); SetAmounts(); } }
        /// <summary>
        /// Setting the amount derives the percent the other way: an amount of 500,000 on a
        /// TotalPrice of 2,000,000 gives 25. When TotalPrice is zero the derived value is set to
        /// zero rather than dividing.
        /// </summary>
        public decimal DiscountAmount { get => discountAmount; set { SetProperty(ref discountAmount, value, nameof(DiscountAmount)); SetDiscounts(true); SetAmounts(); } }
        private string totalTax;
        public string TotalTax { get => totalTax; set => SetProperty(ref totalTax, value, nameof(TotalTax)); }
        private string totalAvarez;
        public string TotalAvarez { get => totalAvarez; set => SetProperty(ref totalAvarez, value, nameof(TotalAvarez)); }
        /// <summary>
        /// Cost and Extra are summed into Extras, so changing either one moves FinalPrice by the
        /// same amount.
        /// </summary>
        public decimal Cost { get => cost; set { SetProperty(ref cost, value, nameof(Cost)); SetAmounts(); } }
        public decimal Extra { get => extra; set { SetProperty(ref extra, value, nameof(Extra)); SetAmounts(); } }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand AddArticleCommand { get; set; }
        public DelegateCommand EditArticleCommand { get; set; }
        public DelegateCommand<BuyArticleDto> RemoveArticleCommand { get; set; }
        public ObservableCollection<TrUnits> Units { get; set; } = new ObservableCollection<TrUnits>();
        public ObservableCollection<TrPriceTypes> PriceTypes { get; set; } = new ObservableCollection<TrPriceTypes>();
        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new ObservableCollection<TrWarehouses>();
        public ObservableCollection<BuyArticleDto> Articles { get; set; } = new ObservableCollection<BuyArticleDto>();
        public ObservableCollection<FloatItems> Persons { get; set; } = new ObservableCollection<FloatItems>();
        private readonly IBuyService buyService;
        private readonly IProductService productService;
        private readonly IWarehouseService warehouseService;
        private readonly ISharedAccountService accountService;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private readonly ISharedFloatService floatService;
        /// <summary>
        /// Set while SetDiscounts writes one discount field, so the other field's setter does not
        /// derive back and bounce endlessly between percent and amount.
        /// </summary>
        private bool locker;
        /// <summary>
        /// Makes OnNavigatedTo load the lists only once per instance; later navigations keep what
        /// is already loaded.
        /// </summary>
        private bool isLoaded;
        private FloatItems person;

        public override bool IsRepeat => false;
        private int expireDays;
        private BuyArticleDto article;

        public BuyArticleDto Article { get => article; set => SetProperty(ref article, value, nameof(Article)); }
        public int ExpireDays { get => expireDays; set => SetProperty(ref expireDays, value, nameof(ExpireDays)); }
        public FloatItems Person { get => person; set => SetProperty(ref person, value, nameof(Person)); }

        public AddBuyRequestViewModel(IBuyService buyService, IProductService productService, IWarehouseService warehouseService, ISharedAccountService accountService, IDialogService dialogService, IEventAggregator eventAggregator, IRegionManager regionManager, ISharedFloatService floatService)
        {
            Title = "درخواست خرید جدید";
            SubmitCommand = new DelegateCommand(Submit);
            AddArticleCommand = new DelegateCommand(AddArticle);
            EditArticleCommand = new DelegateCommand(EditArticle);
            RemoveArticleCommand = new DelegateCommand<BuyArticleDto>(RemoveArticle);
            this.buyService = buyService;
            this.productService = productService;
            this.warehouseService = warehouseService;
            this.accountService = accountService;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.floatService = floatService;
            // New articles reach this view model through this event; the callback passed to the
            // add dialog in AddArticle does nothing with the result.
            eventAggregator.GetEvent<AddBuyArticleEvent>().Subscribe(HandleArticleAdded);
            // Any add, remove, clear or reset of Articles recomputes the totals and the discount
            // percent.
            Articles.CollectionChanged += Articles_CollectionChanged;
            // The text follows the current culture's short date format; Submit tries it as a
            // Persian date first and then as a plain date.
            Date = DateTime.Now.ToShortDateString();
        }

        private void RemoveArticle(BuyArticleDto obj)
        {
            // A null parameter, such as when no row is bound to the command, is ignored.
            if (obj == null)
            {
                return;
            }
            Articles.Remove(obj);
            UpdateRows();
        }

        /// <summary>
        /// Renumbers rows to 1..n in their current order, so removing row 2 of 4 turns rows 3 and 4
        /// into 2 and 3. The copied list holds the same objects, so setting Row changes the items
        /// themselves. Clearing and re-adding them makes the collection report changes, which also
        /// reruns the totals.
        /// </summary>
        private void UpdateRows()
        {
            var temps = Articles.ToList();
            for (int i = 0; i < Articles.Count; i++)
            {
                temps[i].BuyFactorArticle.Row = i + 1;
            }
            Articles.Clear();
            Articles.AddRange(temps);
        }

        private void EditArticle()
        {
            if (Article == null)
            {
                return;
            }
            // The dialog gets the selected row's own unit, warehouse and row number as defaults,
            // while the price type comes from the form header; the existing article entity is
            // passed under "article".
            var p = new DialogParameters
            {
                { "eventSource", BuyArticleDto.EventSources.Edit },
                { "units", Units.ToList() },
                { "defaultUnit", Article.BuyFactorArticle.Unit },
                { "defaultPriceType", PriceType },
                { "warehouses", Warehouses.ToList() },
                { "defaultWarehouse", Article.BuyFactorArticle.Warehouse },
                { "row", Article.BuyFactorArticle.Row },
                { "side", PriceSides.JustBuySaleFactor },
                { "article", Article.BuyFactorArticle },
            };
            dialogService.ShowDialog("AddFactorArticleDView", p, (r) =>
            {
                // Only a Yes result applies the edit; the entity returned under "editedArticle" is
                // wrapped in a new DTO and handed, with the old one, to NotifyItemUpdated.
                if (r.Result == ButtonResult.Yes)
                {
                    var t = new BuyArticleDto
                    {
                        BuyFactorArticle = r.Parameters.GetValue<TrBuyFactorArticles>("editedArticle"),
                    };
                    Articles.NotifyItemUpdated(Article, t);
                }
            });
        }

        private void Articles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Totals are computed first so that SetDiscounts(true) divides the unchanged
            // DiscountAmount by the new TotalPrice. The amount stays fixed and the percent
            // follows: 200,000 over a total that drops from 2,000,000 to 1,000,000 moves the
            // percent from 10 to 20.
            SetAmounts();
            SetDiscounts(true);
        }

        /// <summary>
        /// FinalPrice is TotalPrice minus row discounts and the header discount, plus cost, extra,
        /// tax and avarez. Rows totalling 2,000,000 with a 50,000 row discount, 150,000 tax and
        /// 30,000 avarez, a 200,000 header discount, Cost 20,000 and Extra 10,000 give 2,000,000 -
        /// 250,000 + 30,000 + 180,000 = 1,960,000. TotalPrice, TotalDiscount, Taxes and Extras must
        /// be assigned before FinalPrice reads them.
        /// </summary>
        private void SetAmounts()
        {
            TotalTax = $"{Articles.Sum(a=>a.BuyFactorArticle.Tax):n0}" + " ریال";
            TotalAvarez = $"{Articles.Sum(a=>a.BuyFactorArticle.Avarez):n0}" + " ریال";
            TotalPrice = Articles.Sum(a=>a.BuyFactorArticle.TotalPrice);
            TotalDiscount = Articles.Sum(a => a.BuyFactorArticle.Discount) + DiscountAmount;
            Taxes = Articles.Sum(a=>a.BuyFactorArticle.Tax) + Articles.Sum(a=>a.BuyFactorArticle.Avarez);
            Extras = Extra + Cost;
            FinalPrice = TotalPrice - TotalDiscount + Extras + Taxes;
        }

        /// <summary>
        /// The derived field is written only when no derivation is already running; the trailing
        /// SetAmounts runs either way, so the totals reflect the latest discount.
        /// </summary>
        private void SetDiscounts(bool fromAmount)
        {
            if (!locker)
            {
                locker = true;
                if (fromAmount)
                {
                    DiscountPercent = TotalPrice == 0 ? 0 : DiscountAmount / TotalPrice * 100;
                }
                else
                {
                    DiscountAmount = TotalPrice == 0 ? 0 : TotalPrice * (DiscountPercent / 100);
                }
                locker = false;
            }
            SetAmounts();
        }

        private void HandleArticleAdded(BuyArticleDto obj)
        {
            // Only articles raised with the Add source are appended; any other source on this
            // event is ignored here, and edits are applied by the callback in EditArticle.
            if (obj.EventSource == BuyArticleDto.EventSources.Add)
            {
                Articles.Add(obj);
            }
        }

        private void AddArticle()
        {
            // The new row number is Articles.Count + 1, and the defaults come from the header's
            // unit, price type and warehouse.
            var p = new DialogParameters
            {
                { "eventSource", BuyArticleDto.EventSources.Add },
                { "units", Units.ToList() },
                { "defaultUnit", Unit },
                { "defaultPriceType", PriceType },
                { "warehouses", Warehouses.ToList() },
                { "defaultWarehouse", Warehouse },
                { "row", Articles.Count + 1 },
                { "side", PriceSides.JustBuySaleFactor },
            };
            dialogService.ShowDialog("AddFactorArticleDView", p, (r) =>
            {
            });
        }

        private void Submit()
        {
            // Checks run in order and stop at the first failure with a warning dialog: no rows, no
            // warehouse, validity days not above zero, rows over the role's credit, an unparsable
            // date, then a date outside the fiscal year.
            if (Articles.Count == 0)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون ردیف نمی تواند ثبت شود");
                return;
            }
            if (Warehouse == null)
            {
                dialogService.ShowMessageDialog("هشدار", "انبار انتخاب نشده است");
                return;
            }
            if(ExpireDays <= 0)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ اعتبار درخواست مشخص نشده است");
                return;
            }
            // The credit is compared against the sum of row final prices, not FinalPrice, so the
            // header discount, cost and extra do not count; a sum exactly equal to the credit
            // passes.
            if(Articles.Sum(a=>a.BuyFactorArticle.FinalPrice) > ConstValues.User.Role.BuyRequestCredit)
            {
                dialogService.ShowMessageDialog("هشدار", "امکان ثبت این درخواست با توجه به اعتبار نقش شما وجود ندارد");
                return;
            }
            // The date text is read as a Persian date; one that does not parse as one is tried as a
            // plain date, and refused if that fails too.
            DateTime d;
            try
            {
                d = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                if (!DateTime.TryParse(Date, out d))
                {
                    dialogService.ShowMessageDialog("هشدار", "تاریخ وارد شده معتبر نیست");
                    return;
                }
            }
            // Both bounds are inclusive, so a date exactly on the fiscal year's From or Until date
            // is accepted.
            if(d > ConstValues.SaleMali.Until || d < ConstValues.SaleMali.From)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
                return;
            }
            // Remain starts at the full quantity, and the user unit fields copy the row's own
            // unit.
            List<TrBuyRequestArticles> articles = new List<TrBuyRequestArticles>();
            foreach (var a in Articles.Select(a=>a.BuyFactorArticle))
            {
                articles.Add(new TrBuyRequestArticles
                {
                    Avarez = a.Avarez,
                    Desc = a.Desc,
                    Discount = a.Discount,
                    FinalPrice = a.FinalPrice,
                    Price = a.Price,
                    Product = a.Product,
                    Quantity = a.Quantity,
                    ProductId = a.ProductId,
                    Remain = a.Quantity,
                    Row = a.Row,
                    Tax = a.Tax,
                    TotalPrice = a.TotalPrice,
                    UnitId = a.UnitId,
                    Unit = a.Unit,
                    UserUnitId = a.UnitId,
                    UserUnit = a.Unit,
                });
            }
            // ExpireDate is the request date plus ExpireDays, so a request dated the 10th with 7
            // days expires on the 17th. The form's header discount, cost and extra are not carried
            // into the request.
            var f = new TrBuyRequests
            {
                BuyRequestArticles = articles,
                Date = d,
                RequesterId = ConstValues.User.Id,
                UId = UId,
                WarehouseId = Warehouse.Id,
                PersonFloat = Person,
                ExpireDate = d.AddDays(ExpireDays),
                SaleMaliId = ConstValues.SaleMali.Id,
            };
            // The entity returned by the service replaces the local one and is the one published
            // to other listeners.
            f = buyService.InsertBuyRequest(f);
            dialogService.ShowMessageDialog("پیغام", "درخواست خرید با موفقیت ثبت شد");
            eventAggregator.GetEvent<AddBuyRequestEvent>().Publish(new BuyRequestDto { BuyRequest = f });
            // The next number is taken locally as one above the saved one, without asking the
            // service again. Clearing rows and zeroing discount, extra and cost resets the totals
            // through their setters; warehouse, person, date and validity days keep their entered
            // values.
            UId = UId + 1;
            Articles.Clear();
            DiscountAmount = 0;
            Extra = 0;
            Cost = 0;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for every navigation to the view, so
            // isLoaded is what keeps the lists from being loaded twice.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (!isLoaded)
            {
                // The next number is read synchronously, then the four lists are awaited one after
                // another; their payloads are pushed into the bound collections on the UI
                // dispatcher.
                var uid = buyService.GetLatestBuyRequestUId();
                var units = await productService.GetUnits();
                var priceTypes = await productService.GetPriceTypes();
                var warehouses = await warehouseService.GetWarehouses();
                var persons = await floatService.GetPersons();
                Application.Current.Dispatcher.Invoke(delegate
                {
                    UId = uid;
                    Units.AddRange(units.Payload);
                    PriceTypes.AddRange(priceTypes.Payload);
                    Warehouses.AddRange(warehouses.Payload);
                    Persons.AddRange(persons.Result.Select(a=>a.FloatItem));
                });
                // A request passed as "factor" seeds rows with only product, quantity and unit;
                // the unit object is looked up by id in the freshly loaded units, and it is null
                // when none matches.
                if (navigationContext.Parameters.ContainsKey("factor"))
                {
                    var f = navigationContext.Parameters.GetValue<TrBuyRequests>("factor");
                    Articles.AddRange(f.BuyRequestArticles.Select(a => new BuyArticleDto
                    {
                        BuyFactorArticle = new TrBuyFactorArticles
                        {
                            Product = a.Product,
                            ProductId = a.ProductId,
                            Quantity = a.Quantity,
                            UnitId = a.UnitId,
                            Unit = units.Payload.FirstOrDefault(x => x.Id == a.UnitId)
                        },
                    }));
                    Warehouse = f.Warehouse;
                }
                isLoaded = true;
            }
        }
    }
}
