/*
 * A Prism dialog view model that builds one article row for a buy factor, sell factor or warehouse
 * transfer from a product, unit, price type, warehouse, quantity, discount and tax. The row is
 * either published through the event aggregator or, when editing, returned through RequestClose.
 * OnDialogOpened reads the parameters, loads products and variables, and for edits restores the
 * stored article. After that, property setters drive each other: Product fills units, price types
 * and variables; Unit sets ChangeRate, which reprices through SetUnitPrice; and the UnitPrice,
 * Quantity and discount setters recompute TotalPrice, the discounts and FinalPrice. A change to
 * Product or Warehouse starts an async stock lookup, and buffered keystrokes are read as a barcode
 * once typing pauses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using NumberToWordsLib;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Velviria.Models.Dtos;
using System.ComponentModel;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using System.Runtime.CompilerServices;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using System.Collections.Specialized;
using Velviria.Libs.Data;
using Prism.Events;
using Velviria.Modules.Trade.Data.Events;
using System.Threading.Tasks;
using System.Threading;
using Velviria.Libs.Core.Extensions;
using Syncfusion.Data.Extensions;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class AddFactorArticleDViewModel : BindableBase, IDialogAware
    {
        #region properties
        /// <summary>
        /// Switched off by the Unit setter whenever the package unit (Id -1) is chosen, so the
        /// price of a box can then only come from the base price.
        /// </summary>
        private bool isUnitPriceEnabled = true;
        public bool IsUnitPriceEnabled
        {
            get { return isUnitPriceEnabled; }
            set { SetProperty(ref isUnitPriceEnabled, value); }
        }
        /// <summary>
        /// Filled in OnDialogOpened with every product from the product service, each wrapped in a
        /// ProductDto whose Product is the only member set; both barcode paths search this list.
        /// </summary>
        public ObservableCollection<ProductDto> Products { get; set; } =
            new ObservableCollection<ProductDto>();
        /// <summary>
        /// The units offered for the current product: its base unit and every descendant found by
        /// GetProductUnits, plus a made-up Id -1 unit whose ConvertRatio is the product's
        /// InBoxCount.
        /// </summary>
        public ObservableCollection<TrUnits> Units { get; set; } =
            new ObservableCollection<TrUnits>();
        /// <summary>
        /// Rebuilt on each product change from the product's buy or sell price list, depending on
        /// side.
        /// </summary>
        public ObservableCollection<TrPriceTypes> PriceTypes { get; set; } =
            new ObservableCollection<TrPriceTypes>();
        public ObservableCollection<TrWarehouses> Warehouses { get; set; } =
            new ObservableCollection<TrWarehouses>();
        /// <summary>
        /// One VarInput per product variable; changes to the collection or its items re-raise
        /// "Product", so the stock lookup reruns with the chosen values.
        /// </summary>
        public ObservableCollection<VarInput> Variables { get; set; } =
            new ObservableCollection<VarInput>();
        /// <summary>
        /// Product Id to barcode, only for products with a non-empty barcode; the timer tick checks
        /// a scanned code against the values.
        /// </summary>
        Dictionary<int, string> productBarcodes = new Dictionary<int, string>();
        /// <summary>
        /// Restarted by every accepted key press, so it ticks only after 200 ms without input; the
        /// tick then reads everything typed so far as one barcode. As a DispatcherTimer it ticks on
        /// the UI thread.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Characters collected since the last tick; the tick clears it whatever the outcome.
        /// </summary>
        private StringBuilder _barcode = new StringBuilder();
        /// <summary>
        /// All variable definitions, loaded in OnDialogOpened; the Product setter finds each
        /// product variable here by Id with First, so this must be loaded before a product with
        /// variables is chosen.
        /// </summary>
        List<TrVariables> allVars = new List<TrVariables>();
        private bool isWarehouseEnable = true;
        public bool IsTaxEnable
        {
            get { return isTaxEnable; }
            set { SetProperty(ref isTaxEnable, value); }
        }
        public bool HasExpireDate
        {
            get { return hasExpireDate; }
            set { SetProperty(ref hasExpireDate, value); }
        }

        public bool IsExpireDateVisible
        {
            get { return isExpireDateVisible; }
            set { SetProperty(ref isExpireDateVisible, value); }
        }

        private bool isUnitEnable = true;
        private bool isDiscountEnable = true;
        private bool isDescEnable = true;
        private bool isTaxEnable = true;
        private bool isProductEnable = true;
        private bool isPriceEnable = true;
        private bool isPriceTypeEnable = true;
        /// <summary>
        /// How many base units one selected unit holds, 1 for the base unit; Submit divides prices
        /// and multiplies quantities by it to store base-unit values.
        /// </summary>
        private decimal changeRate = 1;
        /// <summary>
        /// Price of one base unit. A positive value reprices the selected unit from it through
        /// SetUnitPrice(value); zero, used when resetting, leaves UnitPrice alone.
        /// </summary>
        public decimal SingleUnitPrice
        {
            get { return singleUnitPrice; }
            set
            {
                SetProperty(ref singleUnitPrice, value);
                if (value > 0)
                {
                    SetUnitPrice(value);
                }
            }
        }

        public DateTime? ExpireDate
        {
            get { return expireDate; }
            set { SetProperty(ref expireDate, value); }
        }

        public decimal MinDiscountPercent
        {
            get { return minDiscountPercent; }
            set { SetProperty(ref minDiscountPercent, value); }
        }
        public bool HasVariables
        {
            get { return hasVariables; }
            set { SetProperty(ref hasVariables, value); }
        }
        public bool IsShowPackageEnabled
        {
            get { return isShowPackageEnabled; }
            set { SetProperty(ref isShowPackageEnabled, value); }
        }

        /// <summary>
        /// Turning it on rebuilds the package text; reassigning ProductMojudi to itself reruns that
        /// setter, so the stock text switches between boxes and base units.
        /// </summary>
        public bool ShowPackages
        {
            get { return showPackage; }
            set
            {
                SetProperty(ref showPackage, value);
                if (value)
                {
                    PackageQuantity = GetPackageString();
                }
                ProductMojudi = ProductMojudi;
            }
        }

        /// <summary>
        /// Writes Quantity as boxes plus leftover base units. It returns an empty string unless
        /// there is a product, a positive Quantity, a unit that is the base unit or the package
        /// unit, and a positive InBoxCount.
        /// </summary>
        private string GetPackageString()
        {
            StringBuilder packageString = new StringBuilder();
            if (Product == null || Quantity <= 0 || Unit == null || (Unit.Id != Product.Product.BaseUnitId && Unit.Id != -1) ||
                Product.Product.InBoxCount <= 0)
                return packageString.ToString();
            if (Unit.Id != -1 && Unit.Id != Product.Product.BaseUnitId)
            {
                dialogService.ShowMessageDialog("هشدار", "فقط واحد اصلی و واحد کارتن می توانند به شکل کارتن نمایش داده شوند");
                return packageString.ToString();
            }

            // With the package unit chosen, Quantity already counts boxes and is printed as it
            // stands.
            if (Unit.Id == -1)
            {
                packageString.Append($"{Quantity} کارتن");
            }
            else
            {
                // Whole boxes use integer division, and the remainder uses decimal modulo so
                // fractions survive: InBoxCount 12 and Quantity 30.5 give 2 boxes and 6.5 base
                // units.
                packageString.Append($"{(int)(Quantity / (int)Product.Product.InBoxCount)} کارتن");
                if ((Quantity % (decimal)Product.Product.InBoxCount) > 0)
                    packageString.Append($" و {Quantity % (decimal)Product.Product.InBoxCount} {Product.Product.BaseUnit.Name}");
            }
            return packageString.ToString();
        }
        public string PackageQuantity
        {
            get { return packageQuantity; }
            set { SetProperty(ref packageQuantity, value); }
        }

        public bool IsPriceEnable
        {
            get { return isPriceEnable; }
            set { SetProperty(ref isPriceEnable, value); }
        }

        public bool IsPriceTypeEnable
        {
            get { return isPriceTypeEnable; }
            set { SetProperty(ref isPriceTypeEnable, value); }
        }

        public bool IsProductEnable
        {
            get { return isProductEnable; }
            set { SetProperty(ref isProductEnable, value); }
        }

        public bool IsDescEnable
        {
            get { return isDescEnable; }
            set { SetProperty(ref isDescEnable, value); }
        }
        public bool IsDiscountEnable
        {
            get { return isDiscountEnable; }
            set { SetProperty(ref isDiscountEnable, value); }
        }

        public bool IsUnitEnable
        {
            get { return isUnitEnable; }
            set { SetProperty(ref isUnitEnable, value); }
        }

        public bool IsWarehouseEnable
        {
            get { return isWarehouseEnable; }
            set { SetProperty(ref isWarehouseEnable, value); }
        }

        public decimal ReservedQuantity
        {
            get { return reservedQuantity; }
            set { SetProperty(ref reservedQuantity, value); }
        }
        public string Subject
        {
            get { return subject; }
            set { SetProperty(ref subject, value); }
        }
        public decimal PriceDecimalDigits
        {
            get { return priceDecimalDigits; }
            set { SetProperty(ref priceDecimalDigits, value); }
        }
        /// <summary>
        /// Setting it locks (true) or unlocks (false) the warehouse, unit, discount, description
        /// and tax inputs together.
        /// </summary>
        public bool IsFP
        {
            get { return isFP; }
            set
            {
                SetProperty(ref isFP, value);
                IsWarehouseEnable = !value;
                IsUnitEnable = !value;
                IsDiscountEnable = !value;
                IsDescEnable = !value;
                IsTaxEnable = !value;
            }
        }

        /// <summary>
        /// The setter always reprices through SetUnitPrice using the unit stored at that moment, so
        /// callers store the new unit first when the price should follow it.
        /// </summary>
        public decimal ChangeRate
        {
            get { return changeRate; }
            set
            {
                SetProperty(ref changeRate, value);
                SetUnitPrice();

            }
        }

        /// <summary>
        /// Derives UnitPrice for the chosen unit from a base-unit price. It does nothing while
        /// enableChangeRate is false or the product or unit is missing. For the package unit the
        /// rate is its ConvertRatio (InBoxCount); otherwise it is ChangeRate. Example: base price
        /// 5000 and a box of 12 give UnitPrice 60000 and SingleUnitPrice 5000.
        /// </summary>
        private void SetUnitPrice(decimal? basePrice = null)
        {
            if (enableChangeRate)
            {
                if (Product != null && Unit != null)
                {
                    var rate = ChangeRate;
                    if (Unit.Id == -1)
                    {
                        rate = Unit.ConvertRatio;
                    }
                    decimal productPrice, productUnitPrice;
                    // The buy and sell branches differ only in which price list they search for
                    // the selected price type.
                    if (this.side == PriceSides.Buy)
                    {
                        // Price source order: an explicit basePrice, then the list price for the
                        // selected price type, then the current base-unit price (SingleUnitPrice,
                        // or UnitPrice while that is not yet set).
                        productPrice = basePrice ?? Product.BuyPrices.FirstOrDefault(a => a.PriceTypeId == PriceType?.Id)?.Price ?? (SingleUnitPrice > 0 ? SingleUnitPrice : UnitPrice);

                        productUnitPrice = productPrice;
                        if (Unit.Id != Product.Product.BaseUnit.Id)
                        {
                            productUnitPrice = productUnitPrice * rate;
                        }

                        this.UnitPrice = productUnitPrice;
                    }
                    else
                    {
                        productPrice = basePrice ?? Product.SellPrices.FirstOrDefault(a => a.PriceTypeId == PriceType?.Id)?.Price ?? (SingleUnitPrice > 0 ? SingleUnitPrice : UnitPrice);
                        decimal newPrice = productPrice;
                        if (Unit.Id != Product.Product.BaseUnit.Id)
                        {
                            newPrice = productPrice * rate;
                        }
                        this.UnitPrice = newPrice;
                    }
                    // Keeps SingleUnitPrice equal to the base price used. Its setter calls
                    // SetUnitPrice(value) again, and that call finds the two equal, so the
                    // recursion stops after one extra pass.
                    if (SingleUnitPrice != productPrice)
                        SingleUnitPrice = productPrice;
                    // Whole prices get 0 display digits and any fraction gets 1: 60000 gives 0,
                    // 12.5 gives 1.
                    if (this.UnitPrice % 1 == 0)
                    {
                        this.PriceDecimalDigits = 0;
                    }
                    else
                    {
                        this.PriceDecimalDigits = 1;
                    }
                }
            }
        }

        public string ProductMojudiDesc
        {
            get { return productMojudiDesc; }
            set { SetProperty(ref productMojudiDesc, value); }
        }
        /// <summary>
        /// Besides storing the stock, builds its text. With ShowPackages and a positive InBoxCount
        /// it is shown in boxes (30 with a box of 12 gives 2.5 boxes); otherwise it is the value
        /// followed by the base unit name.
        /// </summary>
        public decimal ProductMojudi
        {
            get { return productMojudi; }
            set
            {
                SetProperty(ref productMojudi, value);
                if (ShowPackages && Product != null && Product.Product.InBoxCount > 0)
                {
                    var packageOrginalMojudi = value / (decimal)Product.Product.InBoxCount;
                    ProductMojudiDesc = (packageOrginalMojudi).ConvertDecimalToString() + " کارتن";
                }
                else
                    ProductMojudiDesc = ((value).ConvertDecimalToString() + " " + this.Product?.Product?.BaseUnit?.Name);
            }
        }

        public int DecimalDigits
        {
            get { return decimalDigits; }
            set { SetProperty(ref decimalDigits, value); }
        }

        public bool IsBusy { get; set; }
        List<TrUnits> units = new List<TrUnits>();
        public Prism.Commands.DelegateCommand<object> KeyPressedCommand { get; set; }
        /// <summary>
        /// Ignores the same instance, stores the value, then runs the setup unless productLocker
        /// shows a setup already in progress. The setup covers variables, units, default unit,
        /// price types and price, reserved quantity, discount and tax. A null value is stored with
        /// no setup, which is how Submit clears the row.
        /// </summary>
        public ProductDto Product
        {
            get { return product; }
            set
            {
                if (value == product)
                    return;

                SetProperty(ref product, value);
                if (productLocker)
                    return;

                productLocker = true;

                // True only when the product has at least one ProductVars entry.
                HasVariables = value?.Product?.ProductVars?.Any() == true;
                if (value != null)
                {
                    Variables.Clear();
                    if (HasVariables)
                        Variables.AddRange(value.Product.ProductVars.Select(a => new VarInput(this.allVars.First(x => x.Id == a.VarId), null, null)));
                    Units.Clear();
                    Units.AddRange(GetProductUnits(value.Product.BaseUnitId));
                    // The package unit is added only when no Id -1 unit is already in the list,
                    // and only products with a positive InBoxCount get one.
                    if (value.Product.InBoxCount > 0)
                    {
                        if (!Units.Any(a => a.Id == -1))
                        {
                            Units.Add(new TrUnits()
                            {
                                Name = "کارتن",
                                Id = -1,
                                ConvertRatio = (decimal)value.Product.InBoxCount,
                                ParentUnitId = value.Product.BaseUnitId
                            });
                            IsShowPackageEnabled = true;
                        }
                    }
                    else
                    {
                        IsShowPackageEnabled = false;
                        ShowPackages = false;
                    }
                    // When the caller gave no default unit, the package unit is preferred over the
                    // base unit. Assigning Unit here sets ChangeRate and reprices for the new
                    // product.
                    if (!hasDefaultUnit)
                    {
                        if (Units.Any(a => a.Id == -1))
                        {
                            Unit = Units.FirstOrDefault(a => a.Id == -1);
                        }
                        else
                        {
                            Unit = value.Product.BaseUnit;
                        }
                    }
                    // Price type and both prices are cleared before the list is refilled. A price
                    // type chosen below then applies its list price through the PriceType setter,
                    // which calls SetUnitPrice.
                    PriceTypes.Clear();
                    PriceType = null;
                    UnitPrice = 0;
                    SingleUnitPrice = 0;
                    if (this.side == PriceSides.Buy)
                    {
                        PriceTypes.AddRange(value.BuyPrices.Select(a => a.PriceType));
                        SetUnitPrice();
                    }
                    else
                    {
                        PriceTypes.AddRange(value.SellPrices.Select(a => a.PriceType));
                        // For sells, the floatGroup's PriceTypeId preselects the price type when
                        // it is among the product's sell prices.
                        if (this.floatGroup != null)
                        {
                            if (floatGroup.PriceTypeId != null)
                            {
                                PriceType = PriceTypes.FirstOrDefault(a => a.Id == floatGroup.PriceTypeId);
                            }
                        }

                        SetUnitPrice();
                    }

                    // Otherwise the first listed price type is used, and its setter reprices.
                    if (PriceTypes != null && PriceTypes.Any() && PriceType == null)
                    {
                        PriceType = PriceTypes.First();
                    }
                    // ReservedQuantity is the quantity of this product already added for the
                    // chosen warehouse, found in preArticles; edits skip this. Only the first
                    // matching entry counts. If an entry has no WarehouseId member, the dynamic
                    // access throws and the catch searches by SourceWarehouseId instead.
                    ReservedQuantity = 0;
                    if (!isEdit && preArticles.Any() && Warehouse != null && Product != null)
                    {
                        try
                        {
                            if (preArticles.Any(a => a.ProductId == Product.Product.Id && a.WarehouseId == Warehouse?.Id))
                            {
                                var preArticle = preArticles.FirstOrDefault(a =>
                                  a.ProductId == Product.Product.Id && a.WarehouseId == Warehouse?.Id);
                                if (preArticle != null)
                                {
                                    ReservedQuantity = preArticle.Quantity;
                                }
                            }
                        }
                        catch
                        {
                            if (preArticles.Any(a => a.ProductId == Product.Product.Id && (a.SourceWarehouseId == Warehouse?.Id)))

                            {
                                var preArticle = preArticles.FirstOrDefault(a =>
                                  a.ProductId == Product.Product.Id && (a.SourceWarehouseId == Warehouse?.Id));
                                if (preArticle != null)
                                {
                                    ReservedQuantity = preArticle.Quantity;
                                }
                            }

                        }

                    }
                    // The floatItem discount percent is the buy or sell one, or 0 when the product
                    // has AvoidCustomerDiscount. Setting DiscountPercent recomputes DiscountAmount
                    // from the current TotalPrice.
                    if (floatItem != null)
                    {
                        if (value.Product.AvoidCustomerDiscount == false)
                            MinDiscountPercent = side == PriceSides.Buy ? floatItem.BuyFactorDiscountPercent : floatItem.SellFactorDiscountPercent;
                        else MinDiscountPercent = 0;
                        if (MinDiscountPercent > 0)
                            DiscountPercent = MinDiscountPercent;
                        else DiscountPercent = 0;
                    }
                    // Tax is turned on only when the product requires it in formal factors and the
                    // tax input is enabled.
                    if (value.Product.ShouldHaveTaxInFormalFactors && IsTaxEnable)
                        HasTax = true;
                    else
                        HasTax = false;
                }
                productLocker = false;
            }
        }

        /// <summary>
        /// Walks the unit tree depth first: the base unit, then each child's subtree. With piece as
        /// base, pack under piece and carton under pack, it returns piece, pack, carton. First
        /// throws if baseUnitId is not in units, the list passed in as the "units" parameter.
        /// </summary>
        private IEnumerable<TrUnits> GetProductUnits(int baseUnitId)
        {
            List<TrUnits> productUnits = new List<TrUnits>() { units.First(a => a.Id == baseUnitId) };
            foreach (var childUnit in units.Where(a => a.ParentUnitId == baseUnitId))
            {
                productUnits.AddRange(GetProductUnits(childUnit.Id));
            }
            return productUnits;
        }

        /// <summary>
        /// Sets ChangeRate and stores the unit, in an order that decides which unit the ChangeRate
        /// setter prices. While enableChangeRate is false (edit restore) it only stores the unit
        /// and keeps the rate. It then refreshes the package text, updates the package toggle and
        /// reprices.
        /// </summary>
        public TrUnits Unit
        {
            get { return unit; }
            set
            {
                if (value != null)
                    IsUnitPriceEnabled = value.Id != -1;
                if (value != null && enableChangeRate)
                {
                    DecimalDigits = value.DecimalDigits;
                    if (Product != null)
                    {
                        // For the base unit the rate becomes 1 before the unit is stored, so that
                        // repricing uses the old unit; the SetUnitPrice call at the end reprices
                        // for the base unit.
                        if (value != null && value.Id == Product.Product.BaseUnitId)
                        {
                            this.ChangeRate = 1;
                            SetProperty(ref unit, value);
                        }
                        else
                        {
                            // The rate is the new unit's ratio, whichever unit it comes from.
                            // For example, base to box of 12 gives 12, and box to another unit of
                            // 6 gives 6. The unit is stored before ChangeRate so that the
                            // ChangeRate setter reprices the new unit.
                            if (unit != null && unit.Id != value.Id)
                            {
                                SetProperty(ref unit, value);
                                this.ChangeRate = value.ConvertRatio;
                            }
                            else
                            {
                                // On a first selection, or when the same unit is chosen again, the
                                // rate is the unit's ConvertRatio, or 1 when that is not positive.
                                if (value != null)
                                {
                                    if (value.ConvertRatio > 0)
                                    {
                                        this.ChangeRate = value.ConvertRatio;
                                    }
                                    else
                                    {
                                        this.ChangeRate = 1;
                                    }
                                }
                                else
                                {
                                    this.ChangeRate = 1;
                                }

                                SetProperty(ref unit, value);
                            }
                        }
                    }
                    else
                    {
                        this.ChangeRate = 1;
                        SetProperty(ref unit, value);
                    }
                }
                else
                {
                    SetProperty(ref unit, value);
                }
                PackageQuantity = GetPackageString();
                // Choosing the package unit forces ShowPackages on and locks its toggle; any other
                // unit unlocks the toggle.
                if (value != null && value.Id == -1)
                {
                    ShowPackages = true;
                    IsShowPackageEnabled = false;
                }
                else
                {
                    IsShowPackageEnabled = true;
                }
                SetUnitPrice();
            }
        }
        public DelegateCommand SubmitCommand { get; set; }
        #endregion
        #region ctor
        /// <summary>
        /// Stores the services and wires the commands. It hooks this object's own PropertyChanged
        /// so Product or Warehouse changes start a stock lookup, hooks Variables changes, and sets
        /// the barcode timer to 200 ms.
        /// </summary>
        public AddFactorArticleDViewModel(IProductService productService,
            IEventAggregator eventAggregator, IAvgPriceService avgPriceService,
            IMojudiService mojudiService, IDialogService dialogService)
        {
            this.productService = productService;
            this.eventAggregator = eventAggregator;
            this.avgPriceService = avgPriceService;
            this.mojudiService = mojudiService;
            this.dialogService = dialogService;
            SubmitCommand = new DelegateCommand(Submit);
            KeyPressedCommand = new DelegateCommand<object>(this.KeyPressed);
            this.PropertyChanged += AddFactorArticleDViewModel_PropertyChanged;
            Variables.CollectionChanged += Variables_CollectionChanged;
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            _timer.Tick += _timer_Tick;
        }

        /// <summary>
        /// Reads the buffered text in one of two forms. The first is P, a product Id up to the
        /// first S, then S-separated segments of the form variable-number V value-number;
        /// "P15S3V7S4V9" gives product 15 with pairs 3→7 and 4→9. The second is a plain product
        /// barcode. Anything else clears isBarcode.
        /// </summary>
        private void _timer_Tick(object? sender, EventArgs e)
        {
            _timer.Stop();
            string barcode = _barcode.ToString();
            if (barcode.StartsWith("P") && barcode.Contains('S') && barcode.Contains('V'))
            {
                int productId;

                if (int.TryParse(barcode.Substring(1, barcode.IndexOf("S") - 1), out productId))
                {
                    isBarcode = true;
                    Product = Products.FirstOrDefault(a => a.Product.Id == productId);
                    // The scanned product starts at quantity 1 and, when both lists exist, the
                    // first sell price and the first price type.
                    Quantity = 1;
                    if (PriceTypes.Any() && Product?.SellPrices != null && Product.SellPrices.Any())
                    {
                        this.UnitPrice = Product.SellPrices.FirstOrDefault()?.Price ?? 0;
                        this.PriceType = PriceTypes.First();
                    }
                    // Everything from the first S is split on S with empty pieces dropped;
                    // int.Parse then throws on a segment without digits around V.
                    var vars = barcode.Substring(barcode.IndexOf("S")).Split('S').Where(a => !string.IsNullOrEmpty(a)).ToList();
                    Dictionary<int, int> barcodeVars = new Dictionary<int, int>();
                    foreach (var item in vars)
                    {
                        var varIndex = int.Parse(item.Substring(0, item.IndexOf('V')));
                        var valueIndex = int.Parse(item.Substring(item.IndexOf('V') + 1));
                        barcodeVars.Add(varIndex, valueIndex);
                    }
                    if (this.Product != null && Variables != null && Variables.Any())
                    {
                        // Each variable gets the text of the value whose Id is the scanned value
                        // number for its VarId; a VarId absent from the scan makes the dictionary
                        // lookup throw.
                        this.Variables.ForEach(a => a.SelectedText = a.Var.Values.First(c => c.Id == barcodeVars[c.VarId]).Value);
                    }
                }
            }
            else if (productBarcodes.ContainsValue(barcode))
            {
                // Scanning the current product again adds one to Quantity; a different product is
                // selected, with the first warehouse when none is set and the first price type.
                var product = this.Products.First(a => a.Product.Barcode == barcode);
                if (Product?.Product.Id == product.Product.Id)
                {
                    this.Quantity = this.Quantity + 1;
                }
                else
                {
                    this.Product = product;
                    if (Warehouse == null)
                    {
                        Warehouse = Warehouses.First();
                    }
                    if (PriceTypes.Any())
                        PriceType = PriceTypes.First();
                }
            }
            else
            {
                isBarcode = false;
            }
            _barcode.Clear();

        }

        /// <summary>
        /// Keeps only keys whose names are one or two characters long and buffers the last
        /// character: "D5" gives '5', "A" gives 'A', while longer names such as "NumPad5" are
        /// dropped. Each kept key restarts the timer.
        /// </summary>
        private void KeyPressed(object obj)
        {

            if (obj == null)
                return;

            var key = (obj as KeyEventArgs).Key.ToString();
            if (key.Length != 2 && key.Length != 1)
            {
                return;
            }
            var ss = key.ToString();
            var li = ss.ToList();

            var lastChar = li.Last();
            _barcode.Append(lastChar);
            _timer.Stop();
            _timer.Start();

        }

        static Regex _gtinRegex = new Regex(@"^(\d{8}|\d{12,14})$");

        /// <summary>
        /// Returns true only for strings of exactly 13 digits: the pattern also admits 8, 12 and 14
        /// digits, but the length check rejects them.
        /// </summary>
        public static bool IsValidGtin(string code)
        {
            if (!_gtinRegex.IsMatch(code))
            {
                return false;
            }
            if (code.Length != 13)
            {
                return false;
            }

            return true;
        }
        #endregion
        #region methods
        private bool isEditFactor = false;
        /// <summary>
        /// Raising "Product" reaches the PropertyChanged handler, which reruns the stock lookup
        /// with the current variable choices.
        /// </summary>
        private void Variables_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("Product");
            Variables.ForEach(x =>
            {
                x.PropertyChanged += (s, a) =>
                {
                    RaisePropertyChanged("Product");
                };
            });
        }

        bool hasVariables = false;
        /// <summary>
        /// When Product or Warehouse changes and both are set, it looks up the stock. While a
        /// lookup is running (IsBusy), a further change starts no new one. The handler is async
        /// void, so exceptions from the lookup are not returned to the setter.
        /// </summary>
        private async void AddFactorArticleDViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Product" || e.PropertyName == "Warehouse")
            {
                if (Product != null && Warehouse != null)
                {
                    var cts = new CancellationTokenSource();
                    if (this.IsBusy)
                    {
                        cts.Cancel();
                    }
                    else
                    {
                        IsBusy = true;
                        await GetProductMojudiTask(Product.Product.Id, cts);
                        IsBusy = false;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the Ids of the chosen variable values. If the product has variables but any is
        /// empty or unknown, stock is set to 0 with no query. Otherwise it asks the avg-price
        /// service for this product, warehouse, the "date" parameter and those values, and takes
        /// the first entry.
        /// </summary>
        private async Task GetProductMojudiTask(int id, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested)
                cts.Cancel(false);
            if (this.Product == null)
                return;
            var varValues = new List<int>();
            if (Product.Product.ProductVars.Any())
            {
                if (Variables.Any() && Variables.All(x => !string.IsNullOrEmpty(x.SelectedText) && x.Var.Values.Any(z => z.Value == x.SelectedText)))
                {
                    Variables.ForEach(a =>
                    {
                        var id = a.Var.Values.FirstOrDefault(x => x.Value == a.SelectedText)?.Id;
                        if (id != null)
                            varValues.Add(id.GetValueOrDefault());
                    });
                }
                else
                {
                    ProductMojudi = 0;
                    return;
                }
            }
            var mojudis = await avgPriceService.GetProductMojudis(new Data.Models.Dto.AvgPriceRequest()
            {
                ProductIds = new List<int>() { id },
                WarehouseId = Warehouse?.Id,
                EndDate = date,
                VariableValues = varValues
            });
            ProductMojudi = mojudis.FirstOrDefault().Value;
            // When editing from EditMojudi, preQuantity is added back; Submit compares
            // ProductMojudi minus ReservedQuantity with the request, so the row's earlier quantity
            // counts as available.
            if (this.isEdit && preQuantity > 0 && eventSource == BuyArticleDto.EventSources.EditMojudi)
            {
                ProductMojudi = ProductMojudi + preQuantity;
            }

        }

        /// <summary>
        /// Validates by event source, builds the article, hands it on, then resets the inputs for
        /// the next row. SellGift and EditTransfer need product, positive quantity and unit, and
        /// SellGift also a warehouse. StartingMojudi and SellOrder need a warehouse too. The rest
        /// need a positive UnitPrice, and BuyFactor and EditMojudi a warehouse. A failed check sets
        /// Status and returns.
        /// </summary>
        private void Submit()
        {
            Status = string.Empty;
            if (eventSource == BuyArticleDto.EventSources.SellGift || eventSource == BuyArticleDto.EventSources.EditTransfer)
            {
                if (Product == null || Quantity <= 0 || Unit == null)
                {
                    Status = "لطفا مقادیر خواسته شده را تکمیل کنید";
                    return;
                }
                else if (eventSource == BuyArticleDto.EventSources.SellGift && Warehouse == null)
                {
                    Status = "لطفا انبار را انتخاب کنید";
                    return;
                }
            }
            else if (eventSource == BuyArticleDto.EventSources.StartingMojudi || eventSource == BuyArticleDto.EventSources.SellOrder)
            {
                if (Product == null || Quantity <= 0 || Unit == null || Warehouse == null)
                {
                    Status = "لطفا مقادیر خواسته شده را تکمیل کنید";
                    return;
                }
            }
            else
            {
                if (Product == null || Quantity <= 0 || Unit == null || UnitPrice <= 0)
                {
                    Status = "لطفا مقادیر خواسته شده را تکمیل کنید";
                    return;
                }
                if (eventSource == BuyArticleDto.EventSources.BuyFactor || eventSource == BuyArticleDto.EventSources.EditMojudi)
                {
                    if (this.Warehouse == null)
                    {
                        Status = "لطفا انبار را انتخاب کنید";
                        return;
                    }
                }
            }



            // In FP mode a new row is refused when mojudis already lists the product; new rows add
            // their product to mojudis further down.
            if (IsFP && mojudis.Any(a => a.ProductId == Product.Product.Id) && !isEdit)
            {
                Status = "این کالا از قبل در موجودی اول دوره این انبار وجود دارد";
                return;
            }
            if (Variables.Any())
            {
                if (Variables.Any(x => string.IsNullOrEmpty(x.SelectedText)))
                {
                    Status = "متغیرهای کالا تعریف نشده است";
                    return;

                }
            }

            if (eventSource == BuyArticleDto.EventSources.EditMojudi || eventSource == BuyArticleDto.EventSources.StartingMojudi ||
                     eventSource == BuyArticleDto.EventSources.SellOrder ||
                     eventSource == BuyArticleDto.EventSources.SellGift || eventSource == BuyArticleDto.EventSources.EditTransfer)
            {
                // With the CheckInventory setting on, stock minus ReservedQuantity must cover
                // Quantity × ChangeRate in base units. Stock 50, reserved 20 and 3 boxes of 12 ask
                // for 36 against 30 available, so the row is refused.
                if (Velviria.Libs.Data.ConstValues.Settings.FirstOrDefault(a => a.Key == "CheckInventory")?.BoolValue == true)
                {
                    if (isEditFactor)
                    {
                        if (ProductMojudi - ReservedQuantity < (this.Quantity * this.ChangeRate))
                        {
                            dialogService.ShowMessageDialog("هشدار", "موجودی کافی نیست");
                            return;
                        }

                    }
                    else
                    {
                        if (ProductMojudi - ReservedQuantity < (this.Quantity * this.ChangeRate))
                        {
                            dialogService.ShowMessageDialog("هشدار", "موجودی کافی نیست");
                            return;
                        }
                    }
                }
            }

            // A row marked as having an expiry date needs one before it is accepted.
            if (HasExpireDate)
            {
                if (ExpireDate == null)
                {
                    dialogService.ShowMessageDialog("هشدار", "تاریخ انقضا تعریف نشده است");
                    return;
                }
            }

            // The tax and Avarez amounts below are (this total − DiscountAmount) × rate, and are 0
            // when HasTax is off or the rate is null.
            var totalPrice = UnitPrice * Quantity;

            // Each VarInput gets its value entity; GetVariable may create a new value through the
            // product service.
            if (Variables.Any())
            {
                Variables.ForEach(a => a.SelectedValue = GetVariable(a));
            }
            // Quantity in base units: 3 boxes with InBoxCount 12 give 36, and any other unit
            // multiplies by ChangeRate.
            var trueQuantity = ((ShowPackages) && Unit.Id == -1) ? Quantity * (decimal)Product.Product.InBoxCount : Quantity * ChangeRate;

            if (eventSource != BuyArticleDto.EventSources.EditTransfer)
            {
                if (side == PriceSides.Buy || side == PriceSides.None)
                {
                    // The stored price and unit are per base unit (UnitPrice / ChangeRate); the
                    // unit the user picked is kept in UserUnit.
                    var buyArticle = new TrBuyFactorArticles()
                    {
                        Avarez = HasTax && avarezRate != null ? ((totalPrice - DiscountAmount) * avarezRate.Value) : 0,
                        Quantity = trueQuantity,
                        Desc = Desc,
                        Discount = this.DiscountAmount,
                        FinalPrice = FinalPrice,
                        Price = UnitPrice / ChangeRate,
                        ProductId = Product.Product.Id,
                        Tax = HasTax && taxRate != null ? ((totalPrice - DiscountAmount) * taxRate.Value) : 0,
                        TotalPrice = TotalPrice,
                        UnitId = Product.Product.BaseUnitId,
                        WarehouseId = Warehouse?.Id ?? 0,
                        Warehouse = Warehouse,
                        Unit = Product.Product.BaseUnit,
                        Product = Product.Product,
                        Row = Row,
                        UserUnit = Unit,
                        Vars = !Variables.Any() ? null : Variables.Select(a => new TrArticleProductVars()
                        {
                            Value = a.Var.Values.First(x => x.Value == a.SelectedText),
                        }).ToList(),
                        CustomerDiscountPercent = this.MinDiscountPercent,
                        ShowPackage = this.ShowPackages,
                        ExpireDate = HasExpireDate ? ExpireDate : null,
                    };
                    // An edit returns the article through RequestClose with Yes under
                    // "editedArticle". A new row is published instead and added to preArticles, so
                    // later ReservedQuantity lookups include it.
                    if (isEdit)
                    {
                        buyArticle.Id = editedBuyArticle.Id;
                        var param = new DialogParameters() {
                            { "editedArticle", buyArticle}
                        };
                        RequestClose(new DialogResult(ButtonResult.Yes,param));
                    }
                    else
                    {
                        eventAggregator.GetEvent<AddBuyArticleEvent>().Publish(new BuyArticleDto()
                        {
                            BuyFactorArticle = buyArticle,
                            EventSource = eventSource,
                            ExpireDate = ExpireDate
                        });
                        if (mojudis != null)
                        {
                            mojudis.Add(new TrFPMojudi()
                            {
                                ProductId = Product.Product.Id
                            });
                        }
                        Product = null;
                        this.Quantity = 0;
                        this.UnitPrice = 0;
                        this.DiscountAmount = 0;
                        Desc = string.Empty;
                        preArticles.Add(buyArticle);
                    }
                }
                else
                {
                    // With the package unit shown as packages, the stored price is
                    // SingleUnitPrice. UserUnit falls back to the base unit for packages, so the
                    // Id -1 unit is not stored.
                    var sellArticle = new TrSellFactorArticles()
                    {
                        Avarez = HasTax && avarezRate != null ? ((totalPrice - DiscountAmount) * avarezRate.Value) : 0,
                        Quantity = trueQuantity,
                        Desc = Desc,
                        Discount = this.DiscountAmount,
                        FinalPrice = FinalPrice,
                        Price = ((ShowPackages) && Unit.Id == -1) ? SingleUnitPrice : UnitPrice / ChangeRate,
                        ProductId = Product.Product.Id,
                        Tax = HasTax && taxRate != null ? ((totalPrice - DiscountAmount) * taxRate.Value) : 0,
                        TotalPrice = TotalPrice,
                        UnitId = Product.Product.BaseUnitId,
                        WarehouseId = Warehouse?.Id ?? 0,
                        Warehouse = Warehouse,
                        Unit = Product.Product.BaseUnit,
                        Product = Product.Product,
                        Row = Row,
                        UserUnit = ((ShowPackages) || Unit.Id == -1) ? Product.Product.BaseUnit : Unit,
                        ShowPackage = this.ShowPackages,
                        Vars = !Variables.Any() ? null : Variables.Select(a => new TrArticleProductVars()
                        {
                            Value = a.Var.Values.First(x => x.Value == a.SelectedText),
                        }).ToList(),
                        CustomerDiscountPercent = this.MinDiscountPercent
                    };
                    if (isEdit)
                    {
                        sellArticle.Id = editedSellArticle.Id;
                        var param = new DialogParameters() {
                            { "editedArticle", sellArticle},
                            {"expireDate",ExpireDate }
                        };
                        RequestClose(new DialogResult(ButtonResult.Yes, param));
                    }
                    else
                    {
                        eventAggregator.GetEvent<AddSellArticleEvent>().Publish(new SellArticleDto()
                        {
                            SellFactorArticle = sellArticle,
                            EventSource = eventSource,
                            ExpireDate = ExpireDate
                        });
                        isBoxBefore = Unit.Id == -1;
                        Product = null;
                        Quantity = 0;
                        UnitPrice = 0;
                        DiscountAmount = 0;
                        Desc = string.Empty;
                        preArticles.Add(sellArticle);

                    }
                }
            }
            else
            {
                // Transfer rows carry no warehouse, discount or tax; quantity and price are still
                // stored per base unit.
                var transferArticle = new TrWarehouseTransferArticles()
                {
                    Quantity = trueQuantity,
                    Price = UnitPrice / ChangeRate,
                    ProductId = Product.Product.Id,
                    UnitId = Product.Product.BaseUnitId,
                    Unit = Product.Product.BaseUnit,
                    Product = Product.Product,
                    Row = Row,
                    UserUnit = Unit,
                    Vars = !Variables.Any() ? null : Variables.Select(a => new TrArticleProductVars()
                    {
                        Value = a.Var.Values.First(x => x.Value == a.SelectedText),
                    }).ToList(),
                    ShowPackage = ShowPackages,
                };
                if (isEdit)
                {
                    transferArticle.Id = editedTransferArticle.Id;
                    var param = new DialogParameters() {
                        { "editedArticle",transferArticle},
                        {"expireDate",ExpireDate }
                    };
                    RequestClose(new DialogResult(ButtonResult.Yes, param));
                }
                else
                {
                    eventAggregator.GetEvent<AddWarehouseTransferArticleEvent>().Publish(new WarehouseTransferArticleDto()
                    {
                        WarehouseTransferArticle = transferArticle,
                        EventSource = eventSource,
                        ExpireDate = ExpireDate
                    });
                    if (mojudis != null)
                    {
                        mojudis.Add(new TrFPMojudi()
                        {
                            ProductId = Product.Product.Id
                        });
                    }
                    isBoxBefore = Unit.Id == -1;
                    Product = null;
                    Quantity = 0;
                    UnitPrice = 0;
                    DiscountAmount = 0;
                    Desc = string.Empty;
                    ProductMojudi = ReservedQuantity = 0;
                    preArticles.Add(transferArticle);

                }
            }
            // Runs on every path, edits included. It clears the inputs, advances Row and raises
            // "RowAdded". Setting Product to null only stores null, so the unit and price type
            // lists stay until the next product.
            isBoxBefore = Unit.Id == -1;
            Product = null;
            Quantity = 0;
            UnitPrice = 0;
            DiscountAmount = 0;
            Desc = string.Empty;
            Row++;
            ProductMojudi = ReservedQuantity = 0;
            SingleUnitPrice = 0;
            DiscountPercent = 0;
            PriceType = null;
            ExpireDate = null;
            RaisePropertyChanged("RowAdded");
        }

        private int row;
        public int Row
        {
            get { return row; }
            set { SetProperty(ref row, value); }
        }
        /// <summary>
        /// Backing field for IsFP; OnDialogOpened sets it only when an "isFP" parameter is present.
        /// </summary>
        bool isFP = false;
        /// <summary>
        /// Products already in the FP list, from the "mojudis" parameter; null unless in FP mode,
        /// and new rows add to it.
        /// </summary>
        List<TrFPMojudi> mojudis;
        /// <summary>
        /// True once an "article" parameter is given; it turns off reserved-quantity lookups and
        /// makes Submit return the row instead of publishing it.
        /// </summary>
        private bool isEdit;

        private BuyArticleDto.EventSources eventSource;

        TrBuyFactorArticles editedBuyArticle;
        TrSellFactorArticles editedSellArticle;
        TrWarehouseTransferArticles editedTransferArticle;

        /// <summary>
        /// Returns the existing value whose text matches, or asks productService.AddVarValue to
        /// create one from the typed text.
        /// </summary>
        private TrVariableValues GetVariable(VarInput a)
        {
            if (a.Var.Values.Any(x => x.Value == a.SelectedText))
            {
                return a.Var.Values.First(x => x.Value == a.SelectedText);
            }
            else
            {
                return productService.AddVarValue(a.Var.Id, a.SelectedText);
            }
        }
        decimal priceDecimalDigits = 0;
        decimal reservedQuantity = 0;
        bool showPackage = false;
        bool isShowPackageEnabled = false;
        private string packageQuantity;
        /// <summary>
        /// Quantity of the row being edited, added back to the looked-up stock for EditMojudi.
        /// </summary>
        private decimal preQuantity;
        private decimal minDiscountPercent;
        /// <summary>
        /// Set while the Product setter runs its setup, so a nested assignment stores the value but
        /// skips a second setup.
        /// </summary>
        private bool productLocker;
        /// <summary>
        /// When true, the Product setter keeps the current unit; set by a "defaultUnit" parameter
        /// or by edit mode.
        /// </summary>
        bool hasDefaultUnit = false;
        decimal? avarezRate;
        decimal? taxRate;
        private ProductDto product;
        private TrUnits unit;
        private int decimalDigits;
        private bool isExpireDateVisible;
        private bool isBarcode;
        private bool isBoxBefore;
        /// <summary>
        /// Rows already in the factor (from "preArticles") plus rows added here; dynamic so buy,
        /// sell and transfer articles can be searched with the same member names.
        /// </summary>
        List<dynamic> preArticles = new List<dynamic>();
        public string Title => "افزودن ردیف جدید";
        public string TotalPriceValue
        {
            get { return totalPriceValue; }
            set { SetProperty(ref totalPriceValue, value); }
        }

        public event Action<IDialogResult> RequestClose;
        /// <summary>
        /// Buy, Sell or None from the "side" parameter; Buy and None build buy articles, any other
        /// side builds sell articles.
        /// </summary>
        PriceSides side;
        FloatItems floatItem;
        FloatGroups floatGroup;
        /// <summary>
        /// False only while an edited article is restored, so the Unit setter and SetUnitPrice keep
        /// the stored rate and price.
        /// </summary>
        bool enableChangeRate = true;
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        /// <summary>
        /// Order matters here. Units and warehouses must be loaded before a default unit or
        /// warehouse is set, and products and allVars before an edited article's Product is set.
        /// Tax and Avarez rates come from settings for the current SaleMali. Field locks depend on
        /// the event source. The method is async void, so the product load finishes after the
        /// dialog is shown.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters.ContainsKey("hasTax"))
                HasTax = parameters.GetValue<bool>("hasTax");
            if (parameters.ContainsKey("preArticles"))
            {
                preArticles.AddRange(parameters.GetValue<List<object>>("preArticles"));
            }
            if (parameters.ContainsKey("floatItem"))
            {
                this.floatItem = parameters.GetValue<FloatItems>("floatItem");
                this.floatGroup = parameters.GetValue<FloatGroups>("floatGroup");
            }
            // Rates are null when no setting matches; Submit then stores 0 tax and setFinalPrice
            // treats them as 0.
            avarezRate = Velviria.Libs.Data.ConstValues.Settings.FirstOrDefault(a => a.Key == "Avarez" && a.SaleMaliId == Velviria.Libs.Data.ConstValues.SaleMali.Id)?.DecimalValue;
            taxRate = Velviria.Libs.Data.ConstValues.Settings.FirstOrDefault(a => a.Key == "Tax" && a.SaleMaliId == Velviria.Libs.Data.ConstValues.SaleMali.Id)?.DecimalValue;
            side = parameters.GetValue<PriceSides>("side");
            units.AddRange(parameters.GetValue<IEnumerable<TrUnits>>("units"));
            var defaultUnit = parameters.GetValue<TrUnits>("defaultUnit");
            var defaultPriceType = parameters.GetValue<TrPriceTypes>("defaultPriceType");
            var defaultWarehouse = parameters.GetValue<TrWarehouses>("defaultWarehouse");
            Warehouses.AddRange(parameters.GetValue<IEnumerable<TrWarehouses>>("warehouses"));
            eventSource = parameters.GetValue<BuyArticleDto.EventSources>("eventSource");
            if (parameters.ContainsKey("isFormalFactor"))
                IsTaxEnable = parameters.GetValue<bool>("isFormalFactor");
            else
                IsTaxEnable = true;
            // The expiry date is shown only for BuyFactor.
            if (eventSource == BuyArticleDto.EventSources.BuyFactor)
            {
                IsExpireDateVisible = true;
            }
            else
            {
                IsExpireDateVisible = false;
            }
            if (parameters.ContainsKey("isEditFactor") && parameters.ContainsKey("preQuantity"))
            {
                isEditFactor = parameters.GetValue<bool>("isEditFactor");
                preQuantity = parameters.GetValue<decimal>("preQuantity");
            }
            if (parameters.ContainsKey("date"))
            {
                date = parameters.GetValue<DateTime>("date");
            }
            // SellReturn locks the warehouse; SellGift and EditTransfer lock price, price type,
            // discount and tax, and EditTransfer also the warehouse.
            if (eventSource == BuyArticleDto.EventSources.SellReturn)
            {
                IsWarehouseEnable = false;
            }
            else if (eventSource == BuyArticleDto.EventSources.SellGift || eventSource == BuyArticleDto.EventSources.EditTransfer)
            {
                if (eventSource == BuyArticleDto.EventSources.EditTransfer)
                {
                    IsWarehouseEnable = false;
                }
                IsDiscountEnable = false;
                IsPriceEnable = false;
                IsDiscountEnable = false;
                IsTaxEnable = false;
                IsPriceTypeEnable = false;
            }
            Row = parameters.GetValue<int>("row");
            if (defaultWarehouse != null)
            {
                Warehouse = defaultWarehouse;
            }
            if (defaultUnit != null)
            {
                hasDefaultUnit = true;
                Unit = defaultUnit;
            }
            if (defaultPriceType != null)
            {
                PriceType = defaultPriceType;

            }
            // The presence of the "isFP" key alone turns FP mode on; its value is not read.
            if (parameters.ContainsKey("isFP"))
            {
                IsFP = true;
                this.Subject = "افزودن موجودی اول دوره";
                mojudis = parameters.GetValue<IEnumerable<TrFPMojudi>>("mojudis").ToList();
            }
            else
            {
                this.Subject = "افزودن ردیف کالا";

            }
            if (eventSource == BuyArticleDto.EventSources.InventoryCorrection)
            {
                IsWarehouseEnable = false;
            }
            var products = await productService.GetProducts();
            this.Products.AddRange(products.Select(a => new ProductDto() { Product = a }));
            productBarcodes = products.Where(a => !string.IsNullOrEmpty(a.Barcode)).ToDictionary(a => a.Id, a => a.Barcode);
            allVars.AddRange(await productService.GetVars());
            // While restoring, ChangeRate comes straight from the stored UserUnit's ratio, and
            // base-unit values are converted back. Stored quantity 36 and price 5000 with ratio 12
            // give Quantity 3 and UnitPrice 60000. The unit input is locked.
            if (parameters.ContainsKey("article"))
            {
                this.isEdit = true;
                this.enableChangeRate = false;
                hasDefaultUnit = true;
                IsUnitEnable = false;
                if (eventSource != BuyArticleDto.EventSources.EditTransfer)
                {
                    if (side == PriceSides.Buy || side == PriceSides.None)
                    {
                        editedBuyArticle = parameters.GetValue<TrBuyFactorArticles>("article");
                        Desc = editedBuyArticle.Desc;
                        if (editedBuyArticle.UserUnit.Id != editedBuyArticle.UnitId)
                        {
                            this.ChangeRate = editedBuyArticle.UserUnit.ConvertRatio;
                        }

                        Unit = editedBuyArticle.UserUnit;
                        this.DecimalDigits = editedBuyArticle.UserUnit.DecimalDigits;
                        Quantity = editedBuyArticle.Quantity / ChangeRate;
                        Subject = "ویرایش ردیف";
                        IsProductEnable = false;
                        // The Product setter zeroes UnitPrice, so the price is assigned again
                        // afterwards; hasDefaultUnit keeps the restored unit.
                        this.Product = new ProductDto() { Product = editedBuyArticle.Product };
                        HasTax = editedBuyArticle.Tax > 0;
                        UnitPrice = (editedBuyArticle.Price * ChangeRate);
                        DiscountAmount = editedBuyArticle.Discount;
                        HasExpireDate = editedBuyArticle.ExpireDate != null;
                        if (Product.Product.ProductVars.Any() && editedBuyArticle.Vars.Any())
                        {
                            this.Variables.ForEach(a =>
                            {
                                var value = editedBuyArticle.Vars.First(x => x.Value.VarId == a.Var.Id).Value.Value;
                                a.SelectedText = value;
                            });
                            this.RaisePropertyChanged("Product");
                        }
                        // Package rows switch to the Id -1 unit and show quantity in boxes (36 /
                        // 12 = 3). The stored base price becomes SingleUnitPrice, and UnitPrice is
                        // that price × InBoxCount.
                        if (editedBuyArticle.ShowPackage == true)
                        {
                            Unit = Units.First(a => a.Id == -1);
                            Quantity = (editedBuyArticle.Quantity / (decimal)Product.Product.InBoxCount);
                            this.SetUnitPrice();
                            SingleUnitPrice = editedBuyArticle.Price;
                            UnitPrice = (SingleUnitPrice * (decimal)Product.Product.InBoxCount);
                        }
                    }
                    else
                    {
                        editedSellArticle = parameters.GetValue<TrSellFactorArticles>("article");
                        Desc = editedSellArticle.Desc;
                        if (editedSellArticle.UserUnit.Id != editedSellArticle.UnitId)
                        {
                            this.ChangeRate = editedSellArticle.UserUnit.ConvertRatio;
                        }
                        Unit = editedSellArticle.UserUnit;
                        this.DecimalDigits = editedSellArticle.UserUnit.DecimalDigits;
                        UnitPrice = (editedSellArticle.Price * ChangeRate);
                        Quantity = (editedSellArticle.Quantity / ChangeRate);
                        Subject = "ویرایش ردیف";
                        IsProductEnable = false;
                        this.Product = new ProductDto() { Product = editedSellArticle.Product };
                        if (Product.Product.ProductVars.Any() && editedSellArticle.Vars.Any())
                        {
                            this.Variables.ForEach(a =>
                            {
                                var value = editedSellArticle.Vars.First(x => x.Value.VarId == a.Var.Id).Value.Value;
                                a.SelectedText = value;
                            });
                        }
                        if (editedSellArticle.ShowPackage == true)
                        {
                            Unit = Units.First(a => a.Id == -1);
                            Quantity = (editedSellArticle.Quantity / (decimal)Product.Product.InBoxCount);
                            this.SetUnitPrice();
                            SingleUnitPrice = editedSellArticle.Price;
                            UnitPrice = (SingleUnitPrice * (decimal)Product.Product.InBoxCount);
                        }
                        else
                        {
                            UnitPrice = (editedSellArticle.Price * ChangeRate);
                        }
                        HasTax = editedSellArticle.Tax > 0;
                        DiscountAmount = editedSellArticle.Discount;
                    }
                }
                else
                {
                    // Transfer rows take quantity and price as stored, without rate conversion.
                    editedTransferArticle = parameters.GetValue<TrWarehouseTransferArticles>("article");

                    Unit = editedTransferArticle.UserUnit;
                    Quantity = (editedTransferArticle.Quantity);
                    UnitPrice = (editedTransferArticle.Price);
                    Subject = "ویرایش ردیف";
                    IsProductEnable = false;
                    this.Product = new ProductDto() { Product = editedTransferArticle.Product };
                }
                this.enableChangeRate = true;

            }
            // StartingMojudi and SellOrder rows carry no price, price type, discount or tax input.
            if (eventSource == BuyArticleDto.EventSources.StartingMojudi || eventSource == BuyArticleDto.EventSources.SellOrder)
            {
                IsPriceEnable = false;
                IsPriceTypeEnable = false;
                IsDiscountEnable = false;
                IsTaxEnable = false;

            }
            if (parameters.ContainsKey("expireDate"))
            {
                this.ExpireDate = parameters.GetValue<DateTime?>("expireDate");
            }
        }

        private decimal finalPrice = 0, productMojudi;
        public decimal FinalPrice
        {
            get { return finalPrice; }
            set { SetProperty(ref finalPrice, value); }
        }

        private string desc;
        public string Desc
        {
            get { return desc; }
            set { SetProperty(ref desc, value); }
        }


        private string finalPriceDesc, status;
        string productMojudiDesc;
        private bool hasTax;
        private TrPriceTypes priceType;
        private readonly IProductService productService;
        private readonly IEventAggregator eventAggregator;
        private readonly IAvgPriceService avgPriceService;
        private readonly IMojudiService mojudiService;
        private readonly IDialogService dialogService;
        private TrWarehouses warehouse;
        private decimal quantity = 0;
        private decimal unitPrice = 0;
        private decimal totalPrice = 0;
        decimal discountPercent = 0;
        decimal discountAmount = 0;
        bool hasExpireDate = false;
        private decimal singleUnitPrice;
        private DateTime? expireDate = null;
        string totalPriceValue;
        string subject;
        /// <summary>
        /// FinalPrice is TotalPrice − DiscountAmount, plus that amount × (tax + Avarez rate) when
        /// HasTax is on. Total 60000, discount 6000 and rates 0.09 and 0.01 give 54000 + 5400 =
        /// 59400. The words in FinalPriceDesc use FinalPrice / 10. Desc is rewritten on every
        /// recompute, except when editing a row whose Desc is already set.
        /// </summary>
        private void setFinalPrice()
        {
            string desc = string.Empty;
            FinalPrice = TotalPrice;
            FinalPrice = FinalPrice - DiscountAmount;
            if (HasTax)
                FinalPrice = FinalPrice + (FinalPrice * ((taxRate.GetValueOrDefault() + avarezRate.GetValueOrDefault())));
            if (Quantity > 0 && Unit != null)
                if (this.side == PriceSides.Sell)
                    desc = $"فروش {Quantity} {Unit.Name} به قیمت {FinalPrice.ToString("N0")} ریال";
                else
                    desc = $"خرید {Quantity} {Unit.Name} به قیمت {FinalPrice.ToString("N0")} ریال";
            var finalPriceDesc = NumberToWordsLib.HumanReadableInteger.NumberToText(FinalPrice / 10, NumberToWordsLib.Language.Persian);
            FinalPriceDesc = $"{FinalPrice:n0} معادل {finalPriceDesc} تومان";
            if (!this.isEdit || (this.isEdit && string.IsNullOrEmpty(this.Desc)))
            {
                Desc = desc;
            }
        }
        public string FinalPriceDesc
        {
            get { return finalPriceDesc; }
            set { SetProperty(ref finalPriceDesc, value); }
        }

        public string Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        /// <summary>
        /// Toggling tax recomputes FinalPrice immediately.
        /// </summary>
        public bool HasTax
        {
            get { return hasTax; }
            set { SetProperty(ref hasTax, value); setFinalPrice(); }
        }
        /// <summary>
        /// One product variable being chosen: the definition, the typed or picked text, and the
        /// value entity, which Submit fills from the text.
        /// </summary>
        public class VarInput : BindableBase
        {
            string selectedText;

            public TrVariables Var { get; set; }
            public TrVariableValues SelectedValue { get; set; }
            public string SelectedText
            {
                get { return selectedText; }
                set { SetProperty(ref selectedText, value); }
            }

            public VarInput(TrVariables var, TrVariableValues selectedValue = null, string selectedText = null)
            {
                Var = var;
                SelectedValue = selectedValue;
                SelectedText = selectedText;
            }
        }
        private DateTime? date;

        /// <summary>
        /// Storing the warehouse raises "Warehouse", which starts a stock lookup; the reserved
        /// quantity is looked up again the same way as in the Product setter.
        /// </summary>
        public Velviria.Models.Entities.TrWarehouses Warehouse
        {
            get { return warehouse; }
            set
            {
                SetProperty(ref warehouse, value);
                ReservedQuantity = 0;
                if (Warehouse != null && !isEdit && Product != null)
                {

                    try
                    {
                        if (preArticles.Any(a => a.ProductId == Product.Product.Id && a.WarehouseId == Warehouse?.Id))
                        {
                            var preArticle = preArticles.FirstOrDefault(a =>
                              a.ProductId == Product.Product.Id && a.WarehouseId == Warehouse?.Id);
                            if (preArticle != null)
                            {
                                ReservedQuantity = preArticle.Quantity;
                            }
                        }
                    }
                    catch
                    {
                        if (preArticles.Any(a => a.ProductId == Product.Product.Id && (a.SourceWarehouseId == Warehouse?.Id)))

                        {
                            var preArticle = preArticles.FirstOrDefault(a =>
                              a.ProductId == Product.Product.Id && (a.SourceWarehouseId == Warehouse?.Id));
                            if (preArticle != null)
                            {
                                ReservedQuantity = preArticle.Quantity;
                            }
                        }

                    }
                }
            }
        }
        /// <summary>
        /// The text is updated only for positive totals, so after a reset to 0 it keeps showing the
        /// last total.
        /// </summary>
        public decimal TotalPrice
        {
            get { return totalPrice; }
            set
            {
                SetProperty(ref totalPrice, value);
                if (value > 0)
                {
                    TotalPriceValue = string.Format("{0:n0}", value) + " ریال";
                }
            }
        }

        /// <summary>
        /// Each new price updates TotalPrice, then the discounts, which also recompute FinalPrice.
        /// </summary>
        public decimal UnitPrice
        {
            get { return unitPrice; }
            set { SetProperty(ref unitPrice, value); this.TotalPrice = this.UnitPrice * this.Quantity; this.SetDiscounts(); }
        }

        public decimal DiscountPercent
        {
            get { return discountPercent; }
            set { SetProperty(ref discountPercent, value); this.SetDiscounts(); }
        }

        /// <summary>
        /// An amount entered directly is converted into a percent of TotalPrice.
        /// </summary>
        public decimal DiscountAmount
        {
            get { return discountAmount; }
            set { SetProperty(ref discountAmount, value); this.SetDiscounts(fromAmount: true); }
        }

        bool locker = false;

        /// <summary>
        /// Keeps percent and amount consistent; locker makes the nested SetDiscounts call from the
        /// other setter return at once. TotalPrice 60000 with 10% gives amount 6000, and amount
        /// 3000 gives 5%. A zero total sets the other side to 0.
        /// </summary>
        private void SetDiscounts(bool fromAmount = false)
        {
            if (!locker)
            {
                locker = true;
                if (fromAmount)
                {
                    this.DiscountPercent = this.TotalPrice == 0 ? 0 : ((this.DiscountAmount / this.TotalPrice) * 100);
                }
                else
                {
                    this.DiscountAmount = this.TotalPrice == 0 ? 0 : (this.TotalPrice * ((this.DiscountPercent / 100)));
                }
                setFinalPrice();
                locker = false;
            }
        }

        /// <summary>
        /// A new price type reprices the unit from its list price, then recomputes the discounts.
        /// </summary>
        public TrPriceTypes PriceType
        {
            get { return priceType; }
            set { SetProperty(ref priceType, value); SetUnitPrice(); this.SetDiscounts(); }
        }

        /// <summary>
        /// Each change updates the total, discounts, final price and package text, so box
        /// quantities stay in step with the price.
        /// </summary>
        public decimal Quantity
        {
            get { return quantity; }
            set
            {
                SetProperty(ref quantity, value);
                TotalPrice = UnitPrice * Quantity;
                SetDiscounts();
                setFinalPrice();
                PackageQuantity = GetPackageString();
            }
        }
        #endregion
    }
}
