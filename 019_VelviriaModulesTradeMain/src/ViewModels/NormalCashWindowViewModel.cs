/*
 * Drives a cashier sales screen. It loads cashier products, categories, warehouses and persons in
 * the background, builds a list of sale lines from product taps or 13-digit barcode scans, and
 * turns that list into saved records and printed tickets. Each line change goes through
 * IncreaseProduct or DecreaseProduct, which keep quantity, price, tax, Avarez and final amounts in
 * step, while the collection-changed handler recomputes the window totals. Submit takes one of
 * three paths: saving the lines to a desk chair, updating a factor loaded through FactorList, or
 * inserting a new sell factor with temporary productions, an optional accessory warehouse factor
 * and an optional POS card payment. The mode fields type, chair, isEdit and editedFactor are set
 * by the dialog commands and read and reset by Submit, so those dialogs must run before Submit for
 * their mode to apply.
 */
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Dtos;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Syncfusion.Data.Extensions;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Text.Json;
using System.Text.RegularExpressions;
using Velviria.Libs.Core.Extensions;
using System.Text;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Helpers.Extensions;
using Velviria.Models.Enums.Entities;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using System.Drawing.Printing;
using Velviria.Models.Dtos.Trade;
using System.Data;
using Newtonsoft.Json.Linq;
using Velviria.Libs.Data.Shared.Services.Production.Contracts;
using Velviria.Modules.Trade.Data.Service;
using Velviria.Libs.Data;
using MSPOSBAN;
using Stimulsoft.Report;
using System.Windows.Input;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    public class NormalCashWindowViewModel : BindableBase
    {
        /// <summary>
        /// Latest sell factor UId read at startup. It goes to the accessory dialog and into the
        /// accessory warehouse factor's description, while Submit reads a fresh value for the
        /// factor itself.
        /// </summary>
        private int uId;
        /// <summary>
        /// Number picked in the number dialog. Print writes it into every ticket's Pager variable,
        /// and it stays until the dialog is used again.
        /// </summary>
        private int pager;
        public string Date { get; set; } = PersianDateTime.Now.ToDateTime().RemoveDSTFromDateTime().ToShortDateString();
        public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new ObservableCollection<FloatItemGroupDto>();
        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new ObservableCollection<TrWarehouses>();
        public ObservableCollection<SellArticleDto> Articles { get; set; } = new ObservableCollection<SellArticleDto>();
        public ObservableCollection<TrCats> RootCats { get; set; } = new ObservableCollection<TrCats>();
        public ObservableCollection<TrCats> ChildCats { get; set; } = new ObservableCollection<TrCats>();
        /// <summary>
        /// Products shown in the product panel. Category selection and search replace its contents.
        /// </summary>
        public ObservableCollection<TrProducts> Products { get; set; } = new ObservableCollection<TrProducts>();

        /// <summary>
        /// Products whose category, or that category's parent, is flagged IsExtra. Adding one of
        /// these also appends its name to the selected line's Details.
        /// </summary>
        public ObservableCollection<TrProducts> ExtraProducts { get; set; } = new ObservableCollection<TrProducts>();
        /// <summary>
        /// Search keys for SearchProducts: "X" followed by the first characters of the current root
        /// category's product names.
        /// </summary>
        public ObservableCollection<string> ProductWords { get; set; } = new ObservableCollection<string>();
        private FloatItemGroupDto? person;
        private bool isPersonEnabled = true;
        private bool isWarehouseEnabled = true;
        private TrWarehouses? warehouse;
        private SellArticleDto? article;
        private int count;
        private int cashNumber;
        private decimal totalPrice;
        private decimal discount;
        private decimal finalPrice;
        private bool loaded;
        private readonly ISellService sellService;
        private readonly IWarehouseService warehouseService;
        private readonly IProductService productService;
        private readonly IDialogService dialogService;
        private readonly ISharedFloatService floatService;
        private readonly ISharedAccountService accountService;
        private readonly ISharedProductionService productionService;
        /// <summary>
        /// Full cashier product list and its categories, loaded once in the constructor.
        /// catProducts holds the last root category's active products and is the list
        /// SearchProducts filters.
        /// </summary>
        private List<TrCats> allCats = new();
        private List<TrProducts> allProducts = new();
        private List<TrProducts> catProducts = new();
        private AccAccounts? sellAccount;
        /// <summary>
        /// Set by FactorList when an existing factor is loaded. While isEdit is true, Submit
        /// updates editedFactor instead of inserting a new one, then clears the flag.
        /// </summary>
        private SellFactorDto? editedFactor;
        private bool isEdit;
        private string subject = "ثبت فاکتور";
        /// <summary>
        /// Desk chair picked in OpenDesk. Submit either stores the lines on it when type is
        /// "chair", or frees it before saving a factor. Its Num becomes the Chair value on tickets.
        /// </summary>
        private TrCashierChairs? chair;
        /// <summary>
        /// Payment and source flags bound to the view. GetCheckoutType and GetSourceType read them
        /// in a fixed priority, and Submit restores the defaults after each new factor.
        /// </summary>
        private bool isCashCheckout;
        private bool isCardToCardCheckout;
        private bool isPersonel;
        private bool isQuest;
        /// <summary>
        /// Stops a second Submit from starting while one is still awaiting service calls. Submit
        /// sets it on entry and clears it in its finally block.
        /// </summary>
        private bool locked;
        private bool isPosCheckout = true;
        /// <summary>
        /// Mode text from the desk dialog. "chair" makes Submit store the lines on the chair;
        /// "normal" is the value it returns to after each save or cancel.
        /// </summary>
        private string type = "normal";
        private bool isSnapp;
        private bool isVitrin;
        private bool isVelviria = true;
        private bool isDigiJet;
        /// <summary>
        /// POS device chosen in PosSettings, with its port replaced by the dialog's separate port
        /// value. While it is null, no card payment is sent.
        /// </summary>
        private CashierPosDto? pos;

        public bool IsVelviria
        {
            get
            {
                return isVelviria;
            }
            set
            {
                SetProperty(ref isVelviria, value);
            }
        }

        public bool IsSnapp
        {
            get
            {
                return isSnapp;
            }
            set
            {
                SetProperty(ref isSnapp, value);
            }
        }

        public bool IsVitrin
        {
            get
            {
                return isVitrin;
            }
            set
            {
                SetProperty(ref isVitrin, value);
            }
        }

        public bool IsDigiJet
        {
            get
            {
                return isDigiJet;
            }
            set
            {
                SetProperty(ref isDigiJet, value);
            }
        }

        public bool IsCashCheckout
        {
            get
            {
                return isCashCheckout;
            }
            set
            {
                SetProperty(ref isCashCheckout, value);
            }
        }

        public bool IsCardToCardCheckout
        {
            get
            {
                return isCardToCardCheckout;
            }
            set
            {
                SetProperty(ref isCardToCardCheckout, value);
            }
        }

        public bool IsPersonel
        {
            get
            {
                return isPersonel;
            }
            set
            {
                SetProperty(ref isPersonel, value);
            }
        }

        public bool IsQuest
        {
            get
            {
                return isQuest;
            }
            set
            {
                SetProperty(ref isQuest, value);
            }
        }

        public bool IsPosCheckout
        {
            get
            {
                return isPosCheckout;
            }
            set
            {
                SetProperty(ref isPosCheckout, value);
            }
        }

        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                SetProperty(ref subject, value);
            }
        }

        public int CashNumber
        {
            get
            {
                return cashNumber;
            }
            set
            {
                SetProperty(ref cashNumber, value);
            }
        }

        public bool IsPersonEnabled
        {
            get
            {
                return isPersonEnabled;
            }
            set
            {
                SetProperty(ref isPersonEnabled, value);
            }
        }

        public bool IsWarehouseEnabled
        {
            get
            {
                return isWarehouseEnabled;
            }
            set
            {
                SetProperty(ref isWarehouseEnabled, value);
            }
        }

        public decimal TotalPrice
        {
            get
            {
                return totalPrice;
            }
            set
            {
                SetProperty(ref totalPrice, value);
            }
        }

        public decimal Discount
        {
            get
            {
                return discount;
            }
            set
            {
                SetProperty(ref discount, value);
            }
        }

        public decimal FinalPrice
        {
            get
            {
                return finalPrice;
            }
            set
            {
                SetProperty(ref finalPrice, value);
            }
        }

        public int Count
        {
            get
            {
                return count;
            }
            set
            {
                SetProperty(ref count, value);
            }
        }

        public SellArticleDto? Article
        {
            get
            {
                return article;
            }
            set
            {
                SetProperty(ref article, value);
            }
        }

        public TrWarehouses? Warehouse
        {
            get
            {
                return warehouse;
            }
            set
            {
                SetProperty(ref warehouse, value);
            }
        }

        public FloatItemGroupDto? Person
        {
            get
            {
                return person;
            }
            set
            {
                SetProperty(ref person, value);
                // Choosing a person loads that person's latest cash number, so CashNumber follows
                // the selection. A null selection keeps the old number.
                if (value != null)
                {
                    CashNumber = GetCashNumber(value.FloatItem.Id);
                }
            }
        }

        private int GetCashNumber(int id)
        {
            return sellService.GetLatestCashNumber(id);
        }

        public int UId
        {
            get
            {
                return uId;
            }
            set
            {
                SetProperty(ref uId, value);
            }
        }

        /// <summary>
        /// Set only through SetOuterType. Any value other than Standing makes Submit ask for
        /// accessories before anything is saved.
        /// </summary>
        public SellFactorOuterTypes OuterType { get; set; }

        public DelegateCommand SubmitCommand { get; set; }

        public DelegateCommand<TrCats> SelectRootCatCommand { get; set; }

        public DelegateCommand<TrCats> SelectChildCatCommand { get; set; }

        public DelegateCommand<TrProducts> IncreaseProductCommand { get; set; }

        public DelegateCommand<SellArticleDto> DecreaseProductCommand { get; set; }

        public DelegateCommand<object> RowEditedCommand { get; set; }

        public DelegateCommand<string> SetOuterTypeCommand { get; set; }

        public DelegateCommand FactorListCommand { get; set; }

        public DelegateCommand PagerDialogCommand { get; set; }

        public DelegateCommand<object> SetSummariesCommand { get; set; }

        public DelegateCommand<object> KeyPressedCommand { get; set; }

        public DelegateCommand<string> SearchProductsCommand { get; set; }

        public DelegateCommand MinimizeCommand { get; set; }

        public DelegateCommand AddTankhahCommand { get; set; }

        public DelegateCommand DailyReportCommand { get; set; }

        public DelegateCommand OpenDeskCommand { get; set; }

        public DelegateCommand PosSettingsCommand { get; set; }

        // Track the last keystroke time
        private DateTime _lastKeystroke = new DateTime(0);

        // Buffer to accumulate the barcode value
        private StringBuilder barcodeBuilder = new StringBuilder();

        /// <summary>
        /// Wires each command to its handler and hooks the line collection so totals refresh. It
        /// then starts the data load without waiting for it, so the window can appear while its
        /// lists are still empty.
        /// </summary>
        public NormalCashWindowViewModel(ISellService sellService, IWarehouseService warehouseService, IProductService productService, IDialogService dialogService, ISharedFloatService floatService, ISharedAccountService accountService, ISharedProductionService productionService, AvgPriceService avgPriceService)
        {
            this.sellService = sellService;
            this.warehouseService = warehouseService;
            this.productService = productService;
            this.dialogService = dialogService;
            this.floatService = floatService;
            this.accountService = accountService;
            this.productionService = productionService;
            SelectRootCatCommand = new DelegateCommand<TrCats>(SelectRootCat);
            SelectChildCatCommand = new DelegateCommand<TrCats>(SelectChildCat);
            SubmitCommand = new DelegateCommand(Submit);
            PagerDialogCommand = new DelegateCommand(PagerDialog);
            FactorListCommand = new DelegateCommand(FactorList);
            // Raises a change notification for the name "minimize", which is not a property here.
            // The view has to listen for that name to act on it.
            MinimizeCommand = new DelegateCommand(() => RaisePropertyChanged("minimize"));
            KeyPressedCommand = new DelegateCommand<object>(KeyPressed);
            PosSettingsCommand = new DelegateCommand(PosSettings);
            IncreaseProductCommand = new DelegateCommand<TrProducts>(IncreaseProduct);
            DecreaseProductCommand = new DelegateCommand<SellArticleDto>(DecreaseProduct);
            RowEditedCommand = new DelegateCommand<object>(RowEdited);
            SetOuterTypeCommand = new DelegateCommand<string>(SetOuterType);
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
            SearchProductsCommand = new DelegateCommand<string>(SearchProducts);
            AddTankhahCommand = new DelegateCommand(AddTankhah);
            DailyReportCommand = new DelegateCommand(DailyReport);
            OpenDeskCommand = new DelegateCommand(OpenDesk);
            Articles.CollectionChanged += Articles_CollectionChanged;
            // The service calls run on a worker thread so the window stays responsive during
            // loading.
            Task.Run(async () =>
            {
                try
                {
                    UId = sellService.GetLatestSellFactorUId();
                    var products = await productService.GetCashierProducts();
                    allProducts = products.ToList();
                    // Categories come from the loaded products, so a category without any cashier
                    // product never appears.
                    allCats = allProducts.Select(a => a.Cat).Distinct().ToList();
                    var warehouses = await warehouseService.GetWarehouses();
                    var persons = await floatService.GetFloatItemGroups(FloatTypes.Person);
                    sellAccount = accountService.GetSelectedAccount(SelectedAccountTypes.Sell).Payload;
                    // The bound collections are filled inside Dispatcher.Invoke, because
                    // observable collections bound to WPF controls must be changed on the UI
                    // thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Only categories whose parent is flagged IncludeInCashier become root
                        // buttons. SelectRootCat later finds their children and products by the
                        // category id.
                        RootCats.AddRange(allCats.Where(a => a.ParentCat != null && a.ParentCat.IncludeInCashier));
                        ExtraProducts.AddRange(allProducts.Where(a => a.Cat.IsExtra || (a.Cat.ParentCat != null && a.Cat.ParentCat.IsExtra)));
                        Warehouses.AddRange(warehouses.Payload);
                        Persons.AddRange(persons);
                        // The person and warehouse saved in the user's cashier settings are
                        // preselected and their pickers disabled. If the settings are missing or
                        // nothing matches, the pickers stay enabled and empty. Setting Person here
                        // also loads its cash number.
                        var selectedPerson = Persons.FirstOrDefault(a => a.FloatItem.Id == ConstValues.User.UserCashierSettings?.FloatItemId
                                                                     && a.FloatGroup.Id == ConstValues.User.UserCashierSettings?.FloatGroup?.Id);
                        var selectedWarehouse = Warehouses.FirstOrDefault(a => a.Id == ConstValues.User.UserCashierSettings?.WarehouseId);
                        if (selectedPerson != null)
                        {
                            Person = selectedPerson;
                            IsPersonEnabled = false;
                        }
                        if (selectedWarehouse != null)
                        {
                            Warehouse = selectedWarehouse;
                            IsWarehouseEnabled = false;
                        }
                    });
                }
                catch (Exception)
                {
                }
            }).ConfigureAwait(false);
        }

        private void PosSettings()
        {
            dialogService.ShowDialog("CashierPosSettingsDView", r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // The port is read as its own value and written over the one inside the
                    // returned POS object. Submit passes it to the device call.
                    pos = r.Parameters.GetValue<CashierPosDto>("pos");
                    pos.Port = r.Parameters.GetValue<int>("port");
                }
            });
        }

        // Method for scanning barcode or key pressed event
        private void KeyPressed(object obj)
        {
            // Collects barcode digits one key at a time. Top-row digit keys are named "D0" to
            // "D9", so only two-character names starting with D pass, and their last character is
            // the digit; for example key D7 yields '7'. Any other key, numpad digits included, is
            // ignored and leaves the buffer as it is.
            if (obj is null)
                return;

            var key = (obj as KeyEventArgs).Key.ToString();
            if (!key.StartsWith("D"))
                return;
            if (key.Length != 2)
                return;
            // Extract the character typed by the scanner
            var charTyped = key.ToString().ToList().Last();

            // Append the character to the buffer
            barcodeBuilder.Append(charTyped);

            // Check if the accumulated barcode is valid
            string barcodeValue = barcodeBuilder.ToString();
            if (barcodeValue.Length > 13)
            {
                barcodeValue = barcodeValue.Substring(0, 13); // Limit to 13 characters
            }

            // Every 13-digit buffer passes, so the buffer is cleared on its 13th digit whether or
            // not a product has that barcode. Shorter buffers just wait for more digits.
            if (IsValidGtin(barcodeValue))
            {
                // Process the valid GTIN barcode here
                var product = allProducts.FirstOrDefault(a => a.Barcode == barcodeValue);
                // A scanned product is added exactly as if its button had been pressed, so it
                // merges into an existing line.
                if (product != null)
                {
                    IncreaseProduct(product);
                }

                barcodeBuilder.Clear();
            }
        }

        // Define a regex for GTIN codes
        private static readonly Regex _gtinRegex = new Regex(@"^(\d{8}|\d{12,14})$");

        /// <summary>
        /// Returns true only for a string of exactly 13 digits. The pattern admits 8 or 12 to 14
        /// digits, and the length test then keeps 13 alone; for example "12345678" matches the
        /// pattern but returns false.
        /// </summary>
        public static bool IsValidGtin(string code)
        {
            if (!_gtinRegex.IsMatch(code))
                return false;

            if (code.Length != 13)
                return false;
            return true;
        }

        private void OpenDesk()
        {
            // Opens the desk dialog for the current warehouse. On Yes, the chair's saved lines
            // replace the grid and are marked IsFromPrevious, so a desk print leaves them out, and
            // type takes the dialog's value. On any other result the subject and type return to
            // normal mode, while chair keeps its earlier value.
            IDialogParameters parameters = new DialogParameters();
            parameters.Add("warehouse", Warehouse);
            dialogService.ShowDialog("CashierDeskDView", parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    chair = r.Parameters.GetValue<TrCashierChairs>("chair");
                    Subject = GetSubject(r.Parameters.GetValue<string>("transaction"));
                    Articles.Clear();
                    Articles.AddRange(GetArticles(r.Parameters.GetValue<List<TrCashierChairArticles>>("articles")));
                    Articles.ForEach(a => a.IsFromPrevious = true);
                    type = r.Parameters.GetValue<string>("type");
                }
                else
                {
                    Subject = "ثبت فاکتور";
                    type = "normal";
                }
            });
        }

        /// <summary>
        /// Turns saved chair lines into grid lines in the base unit, numbered from 1 in list order.
        /// Tax, Avarez and final amount are per-unit values from CalculatePrice times the quantity.
        /// With tax on, price 50,000 and quantity 2 give TotalPrice 100,000, Tax 6,000, Avarez
        /// 3,000 and FinalPrice 109,000.
        /// </summary>
        private IEnumerable<SellArticleDto> GetArticles(List<TrCashierChairArticles> trCashierChairArticles)
        {
            return trCashierChairArticles.Select((a, i) =>
            {
                return new SellArticleDto
                {
                    SellFactorArticle = new TrSellFactorArticles
                    {
                        Price = a.Price,
                        Product = a.Product,
                        Quantity = a.Quantity,
                        Row = i + 1,
                        Unit = a.Product.BaseUnit,
                        ProductId = a.Product.Id,
                        UnitId = a.Product.BaseUnitId,
                        FinalPrice = CalculatePrice(a.Price).Total * a.Quantity,
                        TotalPrice = a.Quantity * a.Price,
                        Avarez = CalculatePrice(a.Price).Avarez * a.Quantity,
                        Tax = CalculatePrice(a.Price).Tax * a.Quantity,
                    }
                };
            });
        }

        /// <summary>
        /// Per-unit amounts for one price. When the EvaluateTaxInCashier setting is true, tax is 6%
        /// and Avarez 3% of the price, and the total adds both; when the setting is false or
        /// absent, both are zero and the total equals the price. Example: 100,000 gives (6,000,
        /// 3,000, 109,000). IncreaseProduct and DecreaseProduct repeat this arithmetic inline, so a
        /// rate change has to be made in all three places.
        /// </summary>
        private (decimal Tax, decimal Avarez, decimal Total) CalculatePrice(decimal price)
        {
            var calculateTax = ConstValues.Settings.FirstOrDefault(a => a.Key == "EvaluateTaxInCashier")?.BoolValue ?? false;

            var p = price;
            //Calculating price
            var total = p;
            decimal tax = 0;
            decimal avarez = 0;
            if (calculateTax)
            {
                tax = Convert.ToDecimal(p * (decimal).06);
                avarez = Convert.ToDecimal(p * (decimal).03);


                total = p + tax + avarez;
            }

            return (tax, avarez, total);
        }

        /// <summary>
        /// Only "edit" gets the pre-factor subject text. "fill", null and any other value give the
        /// default subject.
        /// </summary>
        private string GetSubject(string v)
        {
            switch (v)
            {
                case "edit": return "ثبت پیش فاکتور";

                case "fill": return "ثبت فاکتور";

                default: return "ثبت فاکتور";
            }
        }

        private void DailyReport()
        {
            // Hands the full cashier product list and the current warehouse, which may still be
            // null, to the daily report dialog. Nothing is read back.
            var parameters = new DialogParameters()
            {
                { "products", allProducts.AsEnumerable() },
                { "warehouse",Warehouse }
            };
            dialogService.ShowDialog("CashierDailyReportDView", parameters);
        }

        private void AddTankhah()
        {
            // Passes only the current warehouse; the dialog's result is not read.
            var parameters = new DialogParameters() {
                { "warehouse", Warehouse },
            };
            dialogService.ShowDialog("AddTankhahCostDView", parameters);
        }

        /// <summary>
        /// Filters the last root category's products by a name prefix taken from ProductWords. An
        /// empty key leaves the panel as it is, and the key "X" adds the whole category list before
        /// the prefix filter runs. The match is case-sensitive under the current culture.
        /// </summary>
        private void SearchProducts(string obj)
        {
            if (string.IsNullOrEmpty(obj))
                return;
            Products.Clear();
            if (obj == "X")
            {
                Products.AddRange(catProducts);
            }
            Products.AddRange(catProducts.Where(a => !string.IsNullOrEmpty(a.Name) && a.Name.StartsWith(obj)));
        }

        private void SetSummaries(object obj)
        {
            // Supplies text for the grid's unbound summary cells, chosen by column mapping name:
            // the quantity sum, the discount sum and the final price sum. Each uses n0, thousands
            // grouping with no decimals, and the two amounts get a currency word. Handled makes
            // the grid use this value; columns not listed keep the default.
            var param = (GridUnBoundRowEventsArgs)obj;
            if (param.Column.MappingName == "SellFactorArticle.Quantity")
            {
                param.Value = $"{Articles.Sum(a => a.SellFactorArticle.Quantity):n0}";
                param.Handled = true;
            }
            else if (param.Column.MappingName == "SellFactorArticle.Discount")
            {
                param.Value = $"{Articles.Sum(a => a.SellFactorArticle.Discount):n0} ریال";
                param.Handled = true;
            }
            else if (param.Column.MappingName == "FinalPrice")
            {
                param.Value = $"{Articles.Sum(a => a.FinalPrice):n0} ریال";
                param.Handled = true;
            }
        }

        private void FactorList()
        {
            // Lists the current user's factors. On Yes, the chosen factor's lines replace the
            // grid, its cash number is shown, and isEdit is set so the next Submit updates this
            // factor.
            var parameters = new DialogParameters() {
                { "userId", ConstValues.User.Id},

            };
            dialogService.ShowDialog("CashierFactorListDView", parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    editedFactor = r.Parameters.GetValue<SellFactorDto>("factor");
                    Articles.Clear();
                    Articles.AddRange(editedFactor.SellFactor.Articles.Select(a => new SellArticleDto { SellFactorArticle = a }));
                    CashNumber = editedFactor.SellFactor.CashNumber;
                    isEdit = true;
                    Articles.Refresh();
                }
            });
        }

        private void PagerDialog()
        {
            // Only a Yes result stores the number in pager; any other result keeps the last
            // number.
            dialogService.ShowDialog("NumberDView", r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    pager = r.Parameters.GetValue<int>("num");
                }
            });
        }

        private void SetOuterType(string obj)
        {
            // Maps command text "0", "1" and "2" to Standing, SelfService and ReadyToEat. TryParse
            // leaves 0 for text that is not a number, so such text selects Standing; any other
            // number leaves OuterType unchanged.
            int.TryParse(obj, out int r);
            switch (r)
            {
                case 0:
                    OuterType = SellFactorOuterTypes.Standing;
                    break;
                case 1:
                    OuterType = SellFactorOuterTypes.SelfService;
                    break;
                case 2:
                    OuterType = SellFactorOuterTypes.ReadyToEat;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Saves the current lines in one of three ways, chosen by state set elsewhere. It stores
        /// them on a desk chair when type is "chair" and a chair is held, updates the loaded factor
        /// when FactorList set isEdit, and otherwise inserts a new sell factor. Because it is async
        /// void, the command returns at the first await, and locked keeps a second press from
        /// starting another save meanwhile.
        /// </summary>
        private async void Submit()
        {
            int? cashNum = null;
            if (locked)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا تا ثبت فاکتور منتظر بمانید");
                return;
            }
            locked = true;
            // The lock is released however the submit ends, so a failed save does not refuse
            // every later submit.
            try
            {
            // An empty grid ends the submit with no message, and the finally block still releases
            // the lock.
            if (Articles.Count <= 0)
                return;
            if (Warehouse == null)
            {
                dialogService.ShowMessageDialog("هشدار", "انبار انتخاب نشده است");
                return;
            }
            if (Person == null)
            {
                dialogService.ShowMessageDialog("هشدار", "شخص انتخاب نشده است");
                return;
            }
            // Chair mode stores the lines on the chair, marks it busy and ties it to the current
            // warehouse instead of creating a factor. No sell or production service is called in
            // this branch.
            if (type == "chair" && chair != null)
            {
                chair.Articles = GetChairArticles(Articles);
                chair.IsBusy = true;
                chair.WarehouseId = Warehouse.Id;
                await warehouseService.UpdateChair(chair);
                cashNum = chair.Num;
                // Printing is offered after the chair save. With isFromDesk set and the first
                // printer off, only lines added since the chair was opened go to the
                // second-printer tickets.
                dialogService.ShowMessageDialog("پیغام", "پیش فاکتور با موفقیت ثبت شد", MessageDialogTypes.ConfirmInfo, r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        Print(cashNum, isFromDesk: true, firsPrinter: false);
                    }
                }, "چاپ", "بستن");
                // State goes back to normal mode so that the next Submit creates a factor.
                Articles.Clear();
                type = "normal";
                Subject = "ثبت فاکتور";
                chair = null;
            }
            else
            {
                // A held chair is released before the factor is saved, and its number still goes
                // onto the tickets as the Chair value.
                if (chair != null)
                {
                    await warehouseService.FreeChair(chair);
                    cashNum = chair.Num;
                }
                if (isEdit)
                {
                    // Edit path. The grid lines become the factor's lines, and the payment and
                    // source types are recomputed from the current flags. A UnitId or WarehouseId
                    // of 0 counts as unset and is filled from the product's base unit and the
                    // current warehouse.
                    editedFactor.SellFactor.Articles = Articles.Select(a => a.SellFactorArticle).ToList();
                    editedFactor.SellFactor.CheckoutType = GetCheckoutType();
                    editedFactor.SellFactor.SourceType = GetSourceType();
                    editedFactor.SellFactor.Articles.ForEach(a =>
                       {
                           if (a.UnitId == 0)
                               a.UnitId = a.Product.BaseUnitId;
                           a.UserUnitId = a.UnitId;
                           if (a.WarehouseId == 0)
                               a.WarehouseId = Warehouse.Id;
                       });
                    // IsQuest or IsPersonel sales get a discount equal to the full pre-tax total;
                    // for example, lines totalling 250,000 give Discount 250,000.
                    if (IsQuest || IsPersonel)
                        editedFactor.SellFactor.Discount = editedFactor.SellFactor.Articles.Sum(a => a.TotalPrice);
                    sellService.UpdateSellFactor(editedFactor.SellFactor);
                    Print(cashNum);
                    Articles.Clear();
                    // After an update the cash number is reloaded for the person rather than
                    // incremented.
                    CashNumber = sellService.GetLatestCashNumber(Person.FloatItem.Id);
                    isEdit = false;
                }
                else
                {
                    // New-factor path. The factor UId is read fresh here and not taken from the
                    // UId property.
                    var uid = sellService.GetLatestSellFactorUId();
                    var articles = new List<TrSellFactorArticles>();

                    var warehouseFactorArticles = new List<TrWarehouseFactorArticles>();
                    // Any outer type other than Standing needs the accessory dialog to return Yes.
                    // Its warehouse lines are kept for a separate warehouse factor, and any other
                    // result ends the submit with nothing saved. The Prism dialog is modal, so
                    // done is set before it is checked.
                    if (OuterType != SellFactorOuterTypes.Standing)
                    {
                        var done = false;
                        var parameters = new DialogParameters()
                    {
                        { "products", allProducts.Where(a => a.Cat.IsAccessory || (a.Cat.ParentCat != null && a.Cat.ParentCat.IsAccessory))},
                        { "factorUId", UId }
                    };
                        dialogService.ShowDialog("CashAccessoryDView", parameters, r =>
                        {
                            if (r.Result == ButtonResult.Yes)
                            {
                                done = true;
                                warehouseFactorArticles.AddRange(r.Parameters.GetValue<IEnumerable<TrWarehouseFactorArticles>>("accessories"));
                            }
                        });
                        if (!done)
                        {
                            return;
                        }
                    }
                    // Each line is rebuilt before saving: base unit for both unit ids, the current
                    // warehouse, and amounts recomputed from price and quantity. With tax on,
                    // price 40,000, quantity 3 and discount 10,000 give TotalPrice 120,000, Tax
                    // 7,200, Avarez 3,600 and FinalPrice 120,000 - 10,000 + 7,200 + 3,600 =
                    // 120,800.
                    articles.AddRange(Articles.Select(a => a.SellFactorArticle));
                    articles.ForEach(a =>
                    {
                        a.UnitId = a.Product.BaseUnitId;
                        a.UserUnitId = a.Product.BaseUnitId;
                        a.WarehouseId = Warehouse.Id;
                        a.TotalPrice = a.Quantity * a.Price;
                        var unitAmounts = CalculatePrice(a.Price);
                        a.Tax = unitAmounts.Tax * a.Quantity;
                        a.Avarez = unitAmounts.Avarez * a.Quantity;
                        a.FinalPrice = a.Quantity * a.Price - a.Discount + a.Tax + a.Avarez;
                    });

                    // Each line whose product type is Single gets a temporary production for the
                    // sold quantity. All productions are inserted, without a message, before the
                    // factor itself.
                    var singleProducts = articles.Where(a => a.Product.ProductType == ProductTypes.Single).Select(a => a.Product);
                    List<PrProduction> productions = new();
                    foreach (var singleProduct in singleProducts)
                    {
                        // IncreaseProduct keeps at most one line per product, so the first
                        // matching line carries the whole sold quantity.
                        decimal quantity = articles.FirstOrDefault(a => a.ProductId == singleProduct.Id)?.Quantity ?? 0;
                        // Only components that share the first component's Name are used, each
                        // scaled by the sold quantity. For components named A, A, B and quantity
                        // 2, the two A rows are taken with their quantities doubled.
                        var prod = new PrProduction
                        {
                            Date = DateTime.Now.RemoveDSTFromDateTime(),
                            ProductId = singleProduct.Id,
                            Quantity = quantity,
                            UId = 0,
                            UserId = ConstValues.User.Id,
                            IsTemp = true,
                            WarehouseId = Warehouse.Id,
                            ProductionReason = ProductionReasons.PreparingTheProduct,
                            SaleMaliId = ConstValues.SaleMali.Id,
                            ProductionArticles = singleProduct.ProductComponents.Where(a => a.Name == singleProduct.ProductComponents.Select(x => x.Name).First()).Select(x => new PrProductionArticles
                            {
                                ComponentId = x.ComponentId,
                                Quantity = x.Quantity * quantity,

                                WarehouseId = Warehouse.Id
                            }).ToList()
                        }; productions.Add(prod);
                    }
                    await productionService.InsertProductions(productions, showMessage: false);
                    // The factor records CashNumber before it is incremented below, so the saved
                    // factor and its tickets carry the same number.
                    var sellFactor = new TrSellFactors
                    {
                        Articles = articles,
                        CustomerId = Person.FloatItem.Id,
                        UserId = ConstValues.User.Id,
                        UId = uid,
                        FactorType = Models.Enums.Entities.FactorTypes.Sell,
                        FactorReason = Models.Enums.Entities.FactorReasons.Sale,
                        Date = DateTime.Now.RemoveDSTFromDateTime(),
                        Customer = Person.FloatItem,
                        OuterType = OuterType,
                        FloatGroupId = Person.FloatGroup.Id,
                        HasDoc = false,
                        CashNumber = CashNumber,
                        CheckoutType = GetCheckoutType(),
                        Discount = IsQuest || IsPersonel ? articles.Sum(x => x.TotalPrice) : 0,
                        IsQuest = IsQuest,
                        IsPersonel = IsPersonel,
                        SaleMaliId = ConstValues.SaleMali.Id,
                        SourceType = GetSourceType()
                    };
                    // The factor returned by the service replaces the local one.
                    sellFactor = await sellService.InsertSimpleSellFactor(sellFactor);
                    TrWarehouseFactors warehouseFactor;
                    // A warehouse factor is written only when the accessory dialog returned lines.
                    // Each of those lines is moved to the current warehouse, and the description
                    // carries the UId property value.
                    if (warehouseFactorArticles.Count > 0)
                    {
                        warehouseFactorArticles.ForEach(a => a.WarehouseId = Warehouse.Id);
                        warehouseFactor = new TrWarehouseFactors
                        {
                            CustomerId = Person.FloatItem.Id,
                            Date = DateTime.Now.RemoveDSTFromDateTime(),
                            Desc = $"حواله خروج فاکتور شماره {UId}",
                            UId = 0,
                            UserId = ConstValues.User.Id,
                            WarehouseFactorArticles = warehouseFactorArticles,
                            HasDoc = false,
                            FloatGroupId = Person.FloatGroup.Id,
                            SaleMaliId = ConstValues.SaleMali.Id
                        };
                        warehouseFactor = await sellService.InsertSimpleWarehouseFactor(warehouseFactor);
                    }
                    // A card payment goes to the POS device only when PosSettings chose a device,
                    // checkout resolves to Credit, and the sale is neither IsQuest nor IsPersonel.
                    // The first device found is used at 9600 baud, for the lines' FinalPrice sum
                    // converted to int. The factor is already saved at this point, so a device
                    // error is only shown in a message.
                    if (pos != null && GetCheckoutType() == CheckoutTypes.Credit && !IsQuest && !IsPersonel)
                    {
                        try
                        {
                            MSPOSClass posClass = new MSPOSClass();
                            posClass.POS_Search_Devices();
                            posClass.POS_Select_Device(1);
                            posClass.Set_Baud(9600, 9600, 9600);
                            posClass.Pasargad_Buy(1, 0, 0, 0, 1234, Convert.ToInt32(Articles.Sum((a) => a.FinalPrice)), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, Convert.ToSByte(pos.Port));
                        }
                        catch (Exception ex)
                        {
                            dialogService.ShowMessageDialog("error", ex.Message + " \n " + ex.InnerException?.Message + " \n " + ex.StackTrace);
                        }

                    }
                    // A sale that did not release a chair also prints the second-printer tickets;
                    // a sale that released one prints only the receipt.
                    Print(cashNum, secPrinter: chair == null);
                    // Resets for the next customer: the lines are cleared, the cash number goes up
                    // by one, POS checkout and IsVelviria are restored, IsQuest and IsPersonel are
                    // cleared, and the chair is dropped.
                    Articles.Clear();
                    CashNumber++;
                    IsPosCheckout = true;
                    IsQuest = IsPersonel = false;
                    IsVelviria = true;
                    chair = null;
                }
            }
            }
            finally
            {
                locked = false;
            }
        }

        private SourceTypes GetSourceType()
        {
            // Checked in this order, so Velviria wins when several source flags are set, and the
            // fallback is Normal.
            if (IsVelviria)
                return SourceTypes.Normal;
            else if (IsVitrin)
                return SourceTypes.Vitrin;
            else if (IsSnapp)
                return SourceTypes.Snap;
            else if (IsDigiJet)
                return SourceTypes.Jet;
            return SourceTypes.Normal;
        }

        private CheckoutTypes GetCheckoutType()
        {
            // Any sale not marked IsVelviria counts as Outside, whatever payment flag is set.
            // Otherwise cash is checked before POS, and card-to-card is the fallback when neither
            // is set.
            if (!IsVelviria)
                return CheckoutTypes.Outside;
            if (IsCashCheckout)
                return CheckoutTypes.Cash;
            else if (IsPosCheckout)
                return CheckoutTypes.Credit;
            return CheckoutTypes.CardToCard;
        }

        private ICollection<TrCashierChairArticles> GetChairArticles(ObservableCollection<SellArticleDto> articles)
        {
            // Copies only the price, product and quantity of each line onto the chair. Tax,
            // discount, row and Details are not carried, and GetArticles rebuilds the amounts when
            // the chair is reopened.
            return articles.Select(a => new TrCashierChairArticles
            {
                Price = a.SellFactorArticle.Price,
                Product = a.SellFactorArticle.Product,
                ProductId = a.SellFactorArticle.ProductId,
                Quantity = a.SellFactorArticle.Quantity
            }).ToList();
        }

        /// <summary>
        /// Prints the current lines. The first printer gets a receipt whose template depends on
        /// IsQuest or IsPersonel. The second block prints one kitchen-style template up to three
        /// times, for the kitchen, barista and extra printer names in app settings, skipping any
        /// empty name. With isFromDesk, only lines not marked IsFromPrevious are printed.
        /// </summary>
        private void Print(int? cashNum, bool isFromDesk = false, bool firsPrinter = true, bool secPrinter = true)
        {
            var date = DateTime.Now.RemoveDSTFromDateTime();
            var t = date.ToLocalTime().RemoveDSTFromDateTime().TimeOfDay;
            string type;
            if (IsPersonel || IsQuest)
                type = "cashFactorSign";
            else
                type = "cashFactor";
            var r = "Reports/" + type + ".mrt";
            var a = isFromDesk ? Articles.Where(a => !a.IsFromPrevious).ToList() : Articles.ToList();
            //PRINTER 1
            if (firsPrinter)
            {
                // IsQuest or IsPersonel receipts show every printed line fully discounted with a
                // final amount of 0. These values are written onto the line objects themselves.
                if (IsPersonel || IsQuest)
                {
                    a.ForEach(a =>
                    {
                        a.SellFactorArticle.Discount = a.SellFactorArticle.TotalPrice;
                        a.SellFactorArticle.FinalPrice = 0;
                    });
                }
                StiReport report = new StiReport();
                report.Load(r);
                // Unlimited height with grow and shrink lets the page length follow the number of
                // lines.
                report.Pages[0].UnlimitedHeight = true;
                report.Pages[0].CanGrow = true;
                report.Pages[0].CanShrink = true;

                report.Dictionary.Variables["Shobe"].Value = Warehouse?.Name;
                report.Dictionary.Variables["Date"].Value = date.ConvertMiladiToShamsi();
                report.Dictionary.Variables["Time"].Value = t.ToHHMMSS();
                report.Dictionary.Variables["UId"].Value = CashNumber.ToString();
                report.Dictionary.Variables["Pager"].Value = pager.ToString();
                report.Dictionary.Variables["FinalPrice"].Value = a.Sum(x => x.SellFactorArticle.FinalPrice).ToString();
                // Tax is filled only when the template defines it, as the sum of tax plus Avarez
                // over the printed lines. The other variables are set without a check.
                if (report.Dictionary.Variables.Contains("Tax"))
                {
                    report.Dictionary.Variables["Tax"].Value = (a.Sum(x => x.SellFactorArticle.Tax) + a.Sum(a => a.SellFactorArticle.Avarez)).ToString();
                }
                report.Dictionary.Variables["Chair"].Value = cashNum?.ToString();
                report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                report.RegBusinessObject("Items", a.Select(a => new { a.SellFactorArticle.Product.Name, a.SellFactorArticle.Quantity, a.SellFactorArticle.Price, a.SellFactorArticle.TotalPrice }));
                report.RenderWithWpf();
                // The receipt is rendered even when no cash printer name is configured, but it is
                // printed only when a name is set. A print failure here is caught, so the later
                // printers still run.
                string? printerName = ConfigurationManager.AppSettings["CashPrinterName"];
                if (!string.IsNullOrEmpty(printerName))
                {
                    var printerSettings = new PrinterSettings { PrinterName = printerName };
                    try
                    {
                        report.PrintWithWpf(false, 0, printerName);
                    }
                    catch (Exception ex)
                    {
                        var mess = ex.Message;
                    }

                }
            }
            if (secPrinter)
            {
                var r2 = "Reports/BaristaFactor.mrt";

                StiReport report2 = new StiReport();
                report2.Load(r2);

                // The kitchen ticket lists product name, quantity and Details, with no prices, and
                // shares the header variables of the receipt.
                report2.Dictionary.Variables["Shobe"].Value = Warehouse?.Name;
                report2.Dictionary.Variables["Date"].Value = date.ConvertMiladiToShamsi();
                report2.Dictionary.Variables["Time"].Value = t.ToHHMMSS();
                report2.Dictionary.Variables["UId"].Value = CashNumber.ToString();
                report2.Dictionary.Variables["Pager"].Value = pager.ToString();
                report2.Dictionary.Variables["Chair"].Value = cashNum?.ToString();
                report2.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                report2.RegBusinessObject("Items", a.Select(a => new { a.SellFactorArticle.Product.Name, a.SellFactorArticle.Quantity, a.Details }));

                string kitchenPrinterName = ConfigurationManager.AppSettings["KitchenPrinterName"];
                if (!string.IsNullOrEmpty(kitchenPrinterName))
                {
                    var printerSettings = new PrinterSettings { PrinterName = kitchenPrinterName };
                    report2.Print(false, printerSettings);
                }

                // The barista copy is built from the same template and data as the kitchen copy,
                // but goes to its own printer name.
                StiReport report3 = new StiReport();
                report3.Load(r2);

                report3.Dictionary.Variables["Shobe"].Value = Warehouse?.Name;
                report3.Dictionary.Variables["Date"].Value = date.ConvertMiladiToShamsi();
                report3.Dictionary.Variables["Time"].Value = t.ToHHMMSS();
                report3.Dictionary.Variables["UId"].Value = CashNumber.ToString();
                report3.Dictionary.Variables["Pager"].Value = pager.ToString();
                report3.Dictionary.Variables["Chair"].Value = cashNum?.ToString();
                report3.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                report3.RegBusinessObject("Items", a.Select(a => new { a.SellFactorArticle.Product.Name, a.SellFactorArticle.Quantity, a.Details }));
                string? baristaPrinterName = ConfigurationManager.AppSettings["BaristaPrinterName"];
                if (!string.IsNullOrEmpty(baristaPrinterName))
                {
                    var printerSettings = new PrinterSettings { PrinterName = baristaPrinterName };
                    report3.Print(false, printerSettings);
                }

                // The extra printer's copy is built only when that setting is present.
                var extraPrinterName = ConfigurationManager.AppSettings["ExtraPrinter"];
                if (!string.IsNullOrEmpty(extraPrinterName))
                {
                    StiReport report4 = new StiReport();
                    report4.Load(r2);

                    report4.Dictionary.Variables["Shobe"].Value = Warehouse?.Name;
                    report4.Dictionary.Variables["Date"].Value = date.ConvertMiladiToShamsi();
                    report4.Dictionary.Variables["Time"].Value = t.ToHHMMSS();
                    report4.Dictionary.Variables["UId"].Value = CashNumber.ToString();
                    report4.Dictionary.Variables["Pager"].Value = pager.ToString();
                    report4.Dictionary.Variables["Chair"].Value = cashNum?.ToString();
                    report4.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                    report4.RegBusinessObject("Items", a.Select(a => new { a.SellFactorArticle.Product.Name, a.SellFactorArticle.Quantity, a.Details }));
                    var printerSettings = new PrinterSettings { PrinterName = extraPrinterName };
                    report4.Print(false, printerSettings);
                }
            }
        }

        private void RowEdited(object obj)
        {
            // The grid's row index is one higher than the collection index, so row 1 maps to
            // Articles[0]. The edited line is re-announced so bound cells refresh; its amounts are
            // not recalculated here.
            var param = (obj as CurrentCellEndEditEventArgs);
            var item = Articles[param.RowColumnIndex.RowIndex - 1];
            if (item != null)
            {
                item.RaisePropertyChanged("SellFactorArticle");
                Articles.NotifyItemUpdated(item, item);
            }
        }

        private void Articles_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Recomputes the window totals from all lines on every change event of the collection.
            // Count is the number of lines, not of units.
            FinalPrice = Articles.Sum((a) => a.FinalPrice);
            TotalPrice = Articles.Sum((a) => a.TotalPrice);
            Discount = Articles.Sum((a) => a.SellFactorArticle.Discount);
            Count = Articles.Count();
        }

        private void DecreaseProduct(SellArticleDto obj)
        {
            // Removes one unit of the given line's product. A quantity of 1 removes the whole line
            // and renumbers the rows; otherwise one unit's price, tax, Avarez and final amount are
            // subtracted. With tax on, price 100,000 and quantity 3, the quantity becomes 2,
            // TotalPrice drops by 100,000 and FinalPrice by 109,000.
            if (obj == null)
                return;

            var inserted = Articles.FirstOrDefault(a => a.SellFactorArticle.ProductId == obj.SellFactorArticle.ProductId);

            var calculateTax = ConstValues.Settings.FirstOrDefault(a => a.Key == "EvaluateTaxInCashier")?.BoolValue ?? false;

            if (inserted != null)
            {
                if (inserted.SellFactorArticle.Quantity == 1)
                {
                    Articles.Remove(inserted);
                    FixRows();
                }
                else
                {
                    var p = inserted.SellFactorArticle.Price;

                    //Calculating price
                    var avaregeTotal = p;
                    decimal avarezTax = 0;
                    decimal avarezAvarez = 0;
                    if (calculateTax)
                    {
                        avarezTax = Convert.ToDecimal(p * (decimal).06);
                        avarezAvarez = Convert.ToDecimal(p * (decimal).03);

                        avaregeTotal = p + avarezTax + avarezAvarez;
                    }
                    //End Calculating price
                    inserted.SellFactorArticle.Quantity -= 1;
                    inserted.SellFactorArticle.TotalPrice -= inserted.SellFactorArticle.Price;
                    inserted.SellFactorArticle.FinalPrice -= avaregeTotal;
                    inserted.SellFactorArticle.Tax -= avarezTax;
                    inserted.SellFactorArticle.Avarez -= avarezAvarez;
                    inserted.RaisePropertyChanged("SellFactorArticle");
                    Articles.NotifyItemUpdated(inserted, inserted);
                }
            }
        }

        private void FixRows()
        {
            // Renumbers rows from 1 in collection order after a removal, so the numbers stay
            // gapless. IncreaseProduct relies on this when it numbers a new line as the count plus
            // one.
            for (int i = 0; i < Articles.Count; i++)
            {
                Articles[i].SellFactorArticle.Row = i + 1;
            }
            Articles.Refresh();
        }

        private void IncreaseProduct(TrProducts? obj)
        {
            // Adds one unit of a product. A product not yet in the grid gets a new line at
            // quantity 1; otherwise its existing line gains one unit, so each product has at most
            // one line. The previously selected line is then selected again by row number.
            if (obj is null)
                return;

            var currentSelectedArticleRow = Article?.SellFactorArticle?.Row;

            // A product is extra when its category, or that category's parent, is flagged IsExtra.
            // A product with no category is never extra.
            var isExtra = obj.Cat != null && obj.Cat.IsExtra || (obj.Cat != null && obj.Cat.ParentCat != null && obj.Cat.ParentCat.IsExtra);

            var inserted = Articles.FirstOrDefault(a => a.SellFactorArticle.ProductId == obj.Id);

            var calculateTax = ConstValues.Settings.FirstOrDefault(a => a.Key == "EvaluateTaxInCashier")?.BoolValue ?? false;

            if (inserted == null)
            {
                // An extra product also appends its name to the selected line's Details, joined by
                // " - " and skipped if the name is already there; for Details "A", adding extra B
                // gives "A - B". The extra still gets its own line below.
                if (isExtra && Article != null && !Article.Details.Contains(obj.Name))
                {
                    var str = string.Empty;
                    if (!string.IsNullOrEmpty(Article.Details))
                        str += " - ";
                    str += obj.Name;
                    Article.Details += str;
                    Articles.NotifyItemUpdated(Article, Article);
                }
                // The price comes from the first price whose type name contains a fixed word, then
                // from the first price of any type, and is 0 when the product has no prices.
                var price = obj.ProductPrices.FirstOrDefault(a => a.PriceType.Name.Contains("صندوق"))?.Price ?? obj.ProductPrices.FirstOrDefault()?.Price;

                var p = price ?? 0;

                //Calculating price
                var total = p;
                decimal tax = 0;
                decimal avarez = 0;
                if (calculateTax)
                {
                    tax = Convert.ToDecimal(p * (decimal).06);
                    avarez = Convert.ToDecimal(p * (decimal).03);


                    total = p + tax + avarez;
                }
                //End Calculating price

                Articles.Add(new SellArticleDto
                {
                    SellFactorArticle = new TrSellFactorArticles
                    {
                        Product = obj,
                        ProductId = obj.Id,
                        Quantity = 1,
                        Row = Articles.Count + 1,
                        Price = p,
                        TotalPrice = p,
                        FinalPrice = total,
                        Tax = tax,
                        Avarez = avarez
                    }
                });
                Articles.Refresh();
            }
            else
            {
                if (isExtra && Article != null && !Article.Details.Contains(obj.Name))
                {
                    var str = string.Empty;
                    if (!string.IsNullOrEmpty(Article.Details))
                        str += " - ";
                    str += obj.Name;
                    Article.Details += str;
                    Articles.NotifyItemUpdated(Article, Article);
                }
                // The increment uses the price already stored on the line, not the product's
                // current price list.
                var p = inserted.SellFactorArticle.Price;

                //Calculating price
                var total = p;
                decimal tax = 0;
                decimal avarez = 0;
                if (calculateTax)
                {
                    tax = Convert.ToDecimal(p * (decimal).06);
                    avarez = Convert.ToDecimal(p * (decimal).03);


                    total = p + tax + avarez;
                }
                //End Calculating price
                inserted.SellFactorArticle.Quantity += 1;
                inserted.SellFactorArticle.Tax += tax;
                inserted.SellFactorArticle.Avarez += avarez;
                inserted.SellFactorArticle.TotalPrice += p;
                inserted.SellFactorArticle.FinalPrice += total;
                inserted.RaisePropertyChanged("SellFactorArticle");
                Articles.NotifyItemUpdated(inserted, inserted);
            }
            // Restores the selection by row number. When nothing was selected no row matches, and
            // Article becomes null.
            Article = Articles.FirstOrDefault(a => a.SellFactorArticle.Row == currentSelectedArticleRow);
        }

        private void SelectChildCat(TrCats? childCat)
        {
            // Shows products of the child category and of its direct children. A null category, or
            // one without a Children list, leaves the panel unchanged. catProducts is not updated,
            // so search keeps using the root category's list.
            if (childCat is null)
                return;
            if (childCat.Children is null)
                return;
            Products.Clear();
            Products.AddRange(allProducts.Where(a => childCat.Children.Select(x => x.Id).Contains(a.CatId) || a.CatId == childCat.Id));
        }

        private void SelectRootCat(TrCats rootCat)
        {
            // Fills the child categories, then shows the root's products that are not
            // DeactiveInCashier, taken from the root itself and one level below. A copy goes to
            // catProducts for search.
            if (rootCat is null)
                return;
            ChildCats.Clear();
            ChildCats.AddRange(allCats.Where(a => a.ParentCatId == rootCat.Id));
            Products.Clear();
            Products.AddRange(allProducts.Where(a =>
            {
                return !a.DeactiveInCashier && (a.CatId == rootCat.Id || a.Cat.ParentCatId == rootCat.Id);
            }));
            catProducts.Clear();
            catProducts.AddRange(Products);
            ProductWords.Clear();
            // Search keys are the distinct first characters of the product names, sorted, with "X"
            // always placed first; for example names Cake, Apple and Coffee give X, A, C.
            var prodKeyboards = Products
                                       .Where(a => !string.IsNullOrEmpty(a.Name))
                                       .Select(a => a.Name[0].ToString())
                                       .Distinct()
                                       .OrderBy(a => a);

            ProductWords.Add("X");
            ProductWords.AddRange(prodKeyboards);
        }
    }
}
