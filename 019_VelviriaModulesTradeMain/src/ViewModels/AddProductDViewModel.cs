/*
 * Backs a Prism dialog that creates a new product or edits an existing one. OnDialogOpened reads
 * the dialog parameters. In edit mode it fills the form from a ProductDto; otherwise it asks the
 * product service for the latest UId. It then loads the price type, unit, warehouse, char and var
 * lookup lists. The Add commands check the entry fields, insert or replace one row in the matching
 * editable collection and reset those fields, creating unknown price types, chars or vars through
 * the product service on the way. Submit builds a TrProducts from the fields and collections,
 * saves it, publishes the saved stock rows and closes the dialog with the saved product.
 */
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Production.Contracts;
using Velviria.Modules.Trade.Data.Events;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Velviria.Models.Dtos;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    /// <summary>
    /// Dialog that creates a new product or edits an existing one, and closes with ButtonResult.OK
    /// and the saved product under the "product" key. The caller passes "cat", "products" (the
    /// known list used for duplicate checks), and for editing both "isEdit" and "product".
    /// </summary>
    internal class AddProductDViewModel : BindableBase, IDialogAware
    {
        readonly IProductService productService;
        readonly IWarehouseService warehouseService;
        readonly IEventAggregator eventAggregator;
        readonly ISharedProductionService productionService;
        readonly IDialogService dialogService;
        /// <summary>
        /// Set by OnDialogOpened when the parameters contain an "isEdit" key, whatever its value;
        /// Submit then updates preProduct instead of inserting a new product.
        /// </summary>
        bool isEdit;
        bool deactiveInCashier;
        /// <summary>
        /// The product being edited, taken from the "product" parameter. It stays null when
        /// creating, so the edit branch in Submit and the own-UId exception in the UId setter
        /// depend on it being set together with isEdit.
        /// </summary>
        private ProductDto? preProduct;
        private string pubCode;
        /// <summary>
        /// Saved as PubTradeCode on both the insert and the update path.
        /// </summary>
        public string PubCode
        {
            get { return pubCode; }
            set
            {
                SetProperty(ref pubCode, value);
            }
        }
        private bool shouldContainTax;
        /// <summary>
        /// Saved as ShouldHaveTaxInFormalFactors on the product.
        /// </summary>
        public bool ShouldContainTax
        {
            get { return shouldContainTax; }
            set
            {
                SetProperty(ref shouldContainTax, value);
            }
        }
        /// <summary>
        /// Backing field for Unit, whose setter also copies the unit's DecimalDigits.
        /// </summary>
        private TrUnits? unit;
        private decimal warehousePrice;
        /// <summary>
        /// Lookup lists filled at the end of OnDialogOpened; PriceTypes, Chars and Vars also grow
        /// when the user enters a name that is not yet in them.
        /// </summary>
        public ObservableCollection<TrUnits> Units { get; set; } = new ObservableCollection<TrUnits>();
        public ObservableCollection<TrPriceTypes> PriceTypes { get; set; } = new ObservableCollection<TrPriceTypes>();
        /// <summary>
        /// AddBuyPrice and AddSellPrice replace any existing row for the same price type, and
        /// Submit merges both lists into one ProductPrices list.
        /// </summary>
        public ObservableCollection<TrProductPrices> BuyPrices { get; set; } = new ObservableCollection<TrProductPrices>();
        public ObservableCollection<TrProductPrices> SellPrices { get; set; } = new ObservableCollection<TrProductPrices>();
        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new ObservableCollection<TrWarehouses>();
        /// <summary>
        /// Opening stock rows; AddWarehouseItem keeps one row per warehouse. Submit assigns this
        /// collection as FPMojudis.
        /// </summary>
        public ObservableCollection<TrFPMojudi> WarehouseItems { get; set; } = new ObservableCollection<TrFPMojudi>();
        /// <summary>
        /// Minimum and maximum stock limits per warehouse; AddWarehouseMojudi keeps one row per
        /// warehouse.
        /// </summary>
        public ObservableCollection<TrProductWarehouseMojudi> WarehouseMojudis { get; set; } = new ObservableCollection<TrProductWarehouseMojudi>();
        public ObservableCollection<TrProductComponents> ProductComponents { get; set; } = new ObservableCollection<TrProductComponents>();
        /// <summary>
        /// Products from the "products" parameter, read here only for the duplicate UId and barcode
        /// checks.
        /// </summary>
        public ObservableCollection<ProductDto> Products { get; set; } = new ObservableCollection<ProductDto>();
        public ObservableCollection<TrChars> Chars { get; set; } = new ObservableCollection<TrChars>();
        /// <summary>
        /// Suggested values for the current CharName, refilled by the CharName setter.
        /// </summary>
        public ObservableCollection<string> CharValues { get; set; } = new ObservableCollection<string>();
        /// <summary>
        /// AddChar keeps one row per char name by replacing an earlier row with the same name.
        /// </summary>
        public ObservableCollection<TrProductChars> ProductChars { get; set; } = new ObservableCollection<TrProductChars>();
        public ObservableCollection<TrVariables> Vars { get; set; } = new ObservableCollection<TrVariables>();
        /// <summary>
        /// AddVar adds no second row with the same var name.
        /// </summary>
        public ObservableCollection<TrProductVars> ProductVars { get; set; } = new ObservableCollection<TrProductVars>();
        public DelegateCommand AddBuyPriceCommand { get; set; }
        public DelegateCommand AddSellPriceCommand { get; set; }
        public DelegateCommand AddWarehouseItemCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand AddWarehouseMojudiCommand { get; set; }
        public DelegateCommand GenerateBarcodeCommand { get; set; }
        public DelegateCommand AddCharCommand { get; set; }
        public DelegateCommand AddVarCommand { get; set; }
        /// <summary>
        /// Each remove command receives the row itself; a null row is ignored.
        /// </summary>
        public DelegateCommand<TrProductPrices> RemoveBuyPriceCommand { get; set; }
        public DelegateCommand<TrProductPrices> RemoveSellPriceCommand { get; set; }
        public DelegateCommand<TrFPMojudi> RemoveFPRowCommand { get; set; }
        /// <summary>
        /// Entry fields for AddWarehouseMojudi, reset to zero after each accepted row.
        /// </summary>
        decimal minWarehouseMojudi;
        public decimal MinWarehouseMojudi
        {
            get { return minWarehouseMojudi; }
            set
            {
                SetProperty(ref minWarehouseMojudi, value);
            }
        }
        decimal maxWarehouseMojudi;
        public decimal MaxWarehouseMojudi
        {
            get { return maxWarehouseMojudi; }
            set
            {
                SetProperty(ref maxWarehouseMojudi, value);
            }
        }
        /// <summary>
        /// Copied from the selected Unit; a null unit leaves the previous value in place.
        /// </summary>
        int decimalDigits;
        bool nextPrinter;
        public int DecimalDigits
        {
            get { return decimalDigits; }
            set
            {
                SetProperty(ref decimalDigits, value);
            }
        }
        /// <summary>
        /// Unit price for the pending stock row; it must be above zero for AddWarehouseItem to
        /// accept the row.
        /// </summary>
        public decimal WarehousePrice
        {
            get { return warehousePrice; }
            set
            {
                SetProperty(ref warehousePrice, value);
            }
        }
        bool avoidCustomerDiscount;
        string? barcode;
        string? charName;
        string? charValue;
        string? varName;
        /// <summary>
        /// Non-empty while the entered UId belongs to another product; Submit shows it as Status
        /// and refuses to save.
        /// </summary>
        string? uIdStatus;
        private string? taxCode;

        /// <summary>
        /// The commands have no CanExecute predicate, so they always run and each handler does its
        /// own input checks, returning without effect when a check fails.
        /// </summary>
        public AddProductDViewModel(IProductService productService, IWarehouseService warehouseService, IEventAggregator eventAggregator, ISharedProductionService productionService, IDialogService dialogService)
        {
            AddBuyPriceCommand = new DelegateCommand(AddBuyPrice);
            AddSellPriceCommand = new DelegateCommand(AddSellPrice);
            AddWarehouseItemCommand = new DelegateCommand(AddWarehouseItem);
            SubmitCommand = new DelegateCommand(Submit);
            AddWarehouseMojudiCommand = new DelegateCommand(AddWarehouseMojudi);
            GenerateBarcodeCommand = new DelegateCommand(GenerateBarcode);
            AddCharCommand = new DelegateCommand(AddChar);
            AddVarCommand = new DelegateCommand(AddVar);
            RemoveBuyPriceCommand = new DelegateCommand<TrProductPrices>(RemoveBuyPrice);
            RemoveSellPriceCommand = new DelegateCommand<TrProductPrices>(RemoveSellPrice);
            RemoveFPRowCommand = new DelegateCommand<TrFPMojudi>(RemoveFPRowPrice);

            this.productService = productService;
            this.warehouseService = warehouseService;
            this.eventAggregator = eventAggregator;
            this.productionService = productionService;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// Removes the given stock row; a null row, or one not in the list, changes nothing.
        /// </summary>
        private void RemoveFPRowPrice(TrFPMojudi? mojudi)
        {
            if(mojudi is null)
            {
                return;
            }

            WarehouseItems.Remove(mojudi);
        }

        private void RemoveSellPrice(TrProductPrices? price)
        {
            if (price is null)
            {
                return;
            }

            SellPrices.Remove(price);
        }

        private void RemoveBuyPrice(TrProductPrices? price)
        {
            if (price is null)
            {
                return;
            }

            BuyPrices.Remove(price);
        }

        /// <summary>
        /// Creates the var through the service when no known var has this name, then adds it to the
        /// product unless a product var with that name exists. VarName is cleared only after an
        /// add, so a repeated name leaves the text in place.
        /// </summary>
        private async void AddVar()
        {
            if (string.IsNullOrEmpty(VarName))
                return;

            // The name match is exact and case-sensitive, so "Size" and "size" count as different
            // vars.
            if (!Vars.Any(a => a.Name == VarName))
            {
                var newVar = await productService.AddVar(VarName);
                Vars.Add(newVar);
            }

            if (ProductVars.Any(a => a.Var.Name == VarName))
                return;

            // Var and VarId both come from the Vars entry, so a var created just above carries the
            // id the service returned.
            ProductVars.Add(new TrProductVars()
            {
                VarId = Vars.First(a => a.Name == VarName).Id,
                Var = Vars.First(a => a.Name == VarName)
            });

            VarName = string.Empty;
        }

        public string? VarName
        {
            get { return varName; }
            set
            {
                SetProperty(ref varName, value);
            }
        }

        /// <summary>
        /// Needs both a name and a value, and a product keeps one value per char. Example: with
        /// Color=Red listed, adding Color=Blue removes the Red row and appends Color=Blue.
        /// </summary>
        private async void AddChar()
        {
            if (string.IsNullOrEmpty(CharName) || string.IsNullOrEmpty(CharValue))
                return;
             
            if (!Chars.Any(a => a.Name == CharName))
            {
                var char_ = await productService.AddChar(CharName);
                Chars.Add(char_);
            }

            if (ProductChars.Any(a => a.Char.Name == CharName))
            {
                ProductChars.Remove(ProductChars.First(a => a.Char.Name == CharName));
            }

            ProductChars.Add(new TrProductChars()
            {
                Char = Chars.First(a => a.Name == CharName),
                CharId = Chars.First(a => a.Name == CharName).Id,
                Value = CharValue
            });

            // Clearing CharName also clears CharValue and the suggestion list through its setter.
            CharValue = string.Empty;
            CharName = string.Empty;
        }

        public string? CharValue
        {
            get { return charValue; }
            set
            {
                SetProperty(ref charValue, value);
            }
        }

        /// <summary>
        /// Every assignment, even of the same name, resets the value field and the suggestions. A
        /// null or empty name leaves CharValues empty; any other name refills it from the service.
        /// </summary>
        public string? CharName
        {
            get { return charName; }
            set
            {
                SetProperty(ref charName, value);
                CharValue = string.Empty;
                CharValues.Clear();
                if(!string.IsNullOrEmpty(value))
                    CharValues.AddRange(productService.GetCharValues(value));
            }
        }


        /// <summary>
        /// Random.NextInt64 excludes the upper bound, so the number lies in [1000000000000,
        /// 9999999999999) and always has 13 digits; D13 then adds no padding. Products is not
        /// consulted here; Submit checks the barcode on insert.
        /// </summary>
        private void GenerateBarcode()
        {
            string barcode = new Random().NextInt64(1000000000000L, 9999999999999L).ToString("D13");
            Barcode = barcode;
        }

        /// <summary>
        /// Sets stock limits for the selected warehouse and replaces an existing row for that
        /// warehouse.
        /// </summary>
        private void AddWarehouseMojudi()
        {
            if (Warehouse is null)
                return;

            // The row is accepted if either limit is above zero. Example: Min 0, Max 50 is added;
            // Min 0, Max 0 is ignored.
            if (MinWarehouseMojudi <= 0 && MaxWarehouseMojudi <= 0)
                return;

            if (WarehouseMojudis.Any(a => a.WarehouseId == Warehouse.Id))
            {
                // Single relies on the one-row-per-warehouse rule kept here; two rows for one
                // warehouse would make it throw.
                WarehouseMojudis.Remove(WarehouseMojudis.Single(a => a.WarehouseId == Warehouse.Id));
            }

            var warehouseMojudi = new TrProductWarehouseMojudi()
            {
                MaxMojudi = MaxWarehouseMojudi,
                MinMojudi = MinWarehouseMojudi,
                Warehouse = Warehouse,
                WarehouseId = Warehouse.Id
            };

            WarehouseMojudis.Add(warehouseMojudi);

            // Resets the entry fields so the next row starts empty.
            MinWarehouseMojudi = 0;
            MaxWarehouseMojudi = 0;
            Warehouse = null;
        }


        private async void Submit()
        {
            Status = string.Empty;

            // A pending UId conflict blocks saving before anything is built.
            if (!string.IsNullOrEmpty(UIdStatus))
            {
                Status = UIdStatus;
                return;
            }

            Models.Dtos.Common.Response.Response<TrProducts> response;

            // Both sides go into one list and are told apart by each row's PriceSide.
            var priceTypes = new List<TrProductPrices>();

            priceTypes.AddRange(BuyPrices);
            priceTypes.AddRange(SellPrices);

            // Edit mode writes the form values onto the existing preProduct.Product object. The
            // ProductDto handed in by the caller is therefore changed even when the update fails.
            if (isEdit)
            {
                // A missing Cat or Unit is sent as id 0.
                preProduct!.Product.CatId = Cat?.Id ?? 0;
                preProduct.Product.BaseUnitId = Unit?.Id ?? 0;
                preProduct.Product.Identifier = Identifier;
                preProduct.Product.Name = Name;
                preProduct.Product.InBoxCount = CountInBox;
                preProduct.Product.ProductPrices = priceTypes;
                preProduct.Product.UId = UId;
                // The dialog's own collection instances are assigned, not copies.
                preProduct.Product.FPMojudis = WarehouseItems;
                preProduct.Product.ProductWarehouseMojudis = WarehouseMojudis;
                preProduct.Product.NextPrinter = NextPrinter;
                preProduct.Product.DeactiveInCashier = DeactiveInCashier;
                preProduct.Product.ProductType = preProduct.Product.ProductType;
                preProduct.Product.Barcode = Barcode;
                preProduct.Product.ProductChars = ProductChars;
                preProduct.Product.ProductVars = ProductVars;
                preProduct.Product.AvoidCustomerDiscount = AvoidCustomerDiscount;
                preProduct.Product.TaxCode = TaxCode;
                preProduct.Product.ShouldHaveTaxInFormalFactors = ShouldContainTax;
                preProduct.Product.PubTradeCode = PubCode;
                response = await productService.UpdateProduct(preProduct.Product);
            }
            else
            {
                // New products are always created as ProductTypes.Simple.
                var product = new TrProducts()
                {
                    CatId = Cat?.Id ?? 0,
                    BaseUnitId = Unit?.Id ?? 0,
                    Identifier = Identifier,
                    Name = Name,
                    InBoxCount = CountInBox,
                    ProductPrices = priceTypes,
                    UId = UId,
                    FPMojudis = WarehouseItems,
                    ProductWarehouseMojudis = WarehouseMojudis,
                    ProductType = ProductTypes.Simple,
                    NextPrinter = this.NextPrinter,
                    DeactiveInCashier = this.DeactiveInCashier,
                    Barcode = this.Barcode,
                    ProductChars = ProductChars,
                    ProductVars = ProductVars,
                    AvoidCustomerDiscount = AvoidCustomerDiscount,
                    TaxCode = TaxCode,
                    ShouldHaveTaxInFormalFactors = ShouldContainTax,
                    PubTradeCode = PubCode
                };

                // Barcode uniqueness is checked against Products only in this insert branch and
                // only for a non-empty barcode; the edit branch makes no such check.
                if (!string.IsNullOrEmpty(Barcode))
                {
                    if (Products.Any(a => a.Product.Barcode == Barcode))
                    {
                        Status = "بارکد تکراری است.";
                        return;
                    }
                }

                response = productService.InsertProduct(product);
            }

            // A failed save shows the service message in Status and leaves the dialog open.
            if (response.Status != Models.Dtos.Common.Response.ResponseStatus.Success)
            {
                Status = response.Message;
                return;
            }

            // Subscribers get the FPMojudis of the saved payload, not the local WarehouseItems.
            eventAggregator.GetEvent<AddFPMojudiEvent>().Publish(response.Payload.FPMojudis);

            var parameters = new DialogParameters();
            parameters.Add("product", response.Payload);

            // Returns the saved product under the "product" key.
            RequestClose(new DialogResult(ButtonResult.OK, parameters));
        }

        /// <summary>
        /// Records opening stock for the selected warehouse; warehouse, quantity and price must all
        /// be present and positive. Example: warehouse A, Amount 10, price 2500 adds one row;
        /// entering A again with Amount 4 replaces that row.
        /// </summary>
        private void AddWarehouseItem()
        {
            if (Warehouse is null)
                return;

            if (Amount <= 0)
                return;

            if (WarehousePrice <= 0)
                return;

            if (WarehouseItems.Any(a => a.WarehouseId == Warehouse.Id))
            {
                WarehouseItems.Remove(WarehouseItems.Single(a => a.WarehouseId == Warehouse.Id));
            }

            var fpMojudi = new TrFPMojudi()
            {
                Warehouse = Warehouse,
                Quantity = Amount,
                WarehouseId = Warehouse.Id,
                Price = WarehousePrice,
                SaleMaliId = ConstValues.SaleMali.Id
            };

            WarehouseItems.Add(fpMojudi);

            Warehouse = null;
            Amount = 0;
            WarehousePrice = 0;
        }

        /// <summary>
        /// Adds or replaces the sell price for the typed price type, which GetPriceType resolves or
        /// creates. Example: Retail 120 and then Retail 150 leaves one Retail row at 150.
        /// </summary>
        private void AddSellPrice()
        {
            if (string.IsNullOrEmpty(PriceType))
                return;

            if (SellPrice <= 0)
                return;

            var selectedPriceType = GetPriceType(PriceType);

            if (SellPrices.Any(a => a.PriceTypeId == selectedPriceType.Id))
            {
                SellPrices.RemoveAt(SellPrices.IndexOf(SellPrices.Single(x => x.PriceTypeId == selectedPriceType.Id)));
            }

            SellPrices.Add(new TrProductPrices()
            {
                PriceSide = PriceSides.Sell,
                Price = SellPrice,
                PriceTypeId = selectedPriceType.Id,
                PriceType = selectedPriceType
            });

            PriceType = string.Empty;
            SellPrice = 0;
        }

        /// <summary>
        /// Same flow as AddSellPrice, for the buy side and BuyPrice.
        /// </summary>
        private void AddBuyPrice()
        {
            if (string.IsNullOrEmpty(PriceType))
                return;

            if (BuyPrice <= 0)
                return;

            var selectedPriceType = GetPriceType(PriceType);

            if (BuyPrices.Any(a => a.PriceTypeId == selectedPriceType.Id))
            {
                BuyPrices.RemoveAt(BuyPrices.IndexOf(BuyPrices.Single(x => x.PriceTypeId == selectedPriceType.Id)));
            }

            BuyPrices.Add(new TrProductPrices()
            {
                PriceSide = PriceSides.Buy,
                Price = BuyPrice,
                PriceTypeId = selectedPriceType.Id,
                PriceType = selectedPriceType
            });

            PriceType = string.Empty;
            BuyPrice = 0;
        }

        /// <summary>
        /// Reads the PriceType property, trimmed; both callers also pass that property as name. An
        /// unknown name is inserted through the service and added to PriceTypes, so the next lookup
        /// finds it. Example: "  Retail " is matched or created as "Retail".
        /// </summary>
        private TrPriceTypes GetPriceType(string name)
        {
            var priceTypeFormatted = PriceType.Trim();

            if (!PriceTypes.Any(a => a.Name == priceTypeFormatted))
            {
                var type = productService.InsertPriceType(priceTypeFormatted).Payload;
                PriceTypes.Add(type);
                return type;
            }

            // Single needs the names in PriceTypes to be unique.
            return PriceTypes.Single(a => a.Name == priceTypeFormatted);
        }

        public bool AvoidCustomerDiscount
        {
            get { return avoidCustomerDiscount; }
            set { SetProperty(ref avoidCustomerDiscount, value); }
        }

        public bool DeactiveInCashier
        {
            get { return deactiveInCashier; }
            set { SetProperty(ref deactiveInCashier, value); }
        }

        public bool NextPrinter
        {
            get { return nextPrinter; }
            set { SetProperty(ref nextPrinter, value); }
        }
        public string? Barcode
        {
            get { return barcode; }
            set
            {
                SetProperty(ref barcode, value);
            }
        }
        public TrCats? Cat
        {
            get { return cat; }
            set
            {
                SetProperty(ref cat, value);
            }
        }

        TrCats? cat;

        /// <summary>
        /// Dialog title shown by Prism's dialog host; it does not change in edit mode, while
        /// Subject does.
        /// </summary>
        public string Title => "تعریف کالای جدید";

        string? priceType;

        public string? UIdStatus
        {
            get { return uIdStatus; }
            set
            {
                SetProperty(ref uIdStatus, value);
            }
        }

        public string? TaxCode
        {
            get { return taxCode; }
            set
            {
                SetProperty(ref taxCode, value);
            }
        }


        string? status;



        /// <summary>
        /// Message area for validation and save errors; Submit clears it at the start of each
        /// attempt.
        /// </summary>
        public string? Status
        {
            get { return status; }
            set
            {
                SetProperty(ref status, value);
            }
        }
        public string Name
        {
            get { return name; }
            set
            {
                SetProperty(ref name, value);
            }
        }
        public string? Identifier
        {
            get { return identifier; }
            set
            {
                SetProperty(ref identifier, value);
            }
        }
        public float CountInBox
        {
            get { return countInBox; }
            set
            {
                SetProperty(ref countInBox, value);
            }
        }
        public string Subject
        {
            get { return subject; }
            set
            {
                SetProperty(ref subject, value);
            }
        }

        string? name;
        string? identifier;
        string? subject;
        float countInBox;
        decimal buyPrice;
        decimal sellPrice;
        /// <summary>
        /// Only values above zero are checked for duplicates against Products.
        /// </summary>
        public int UId
        {
            get { return uid; }
            set
            {
                // Cleared before every check, so an earlier conflict message does not outlive the
                // new value.
                UIdStatus = string.Empty;
                SetProperty(ref uid, value);

                if (value > 0)
                {
                    if (Products.Any(a => a.Product.UId == value))
                    {
                        // A product may keep its own UId while being edited. Example: editing a
                        // product with UId 12, typing 12 gives no message, while typing 15, which
                        // another product uses, sets the conflict message.
                        if (preProduct is null || value != preProduct.Product.UId)
                        {
                            UIdStatus = "کد کالا تکراری است";
                            return;
                        }
                    }
                    else
                    {
                        UIdStatus = string.Empty;
                    }
                }
            }
        }
        public decimal BuyPrice
        {
            get { return buyPrice; }
            set
            {
                SetProperty(ref buyPrice, value);
            }
        }
        public string? PriceType
        {
            get { return priceType; }
            set
            {
                SetProperty(ref priceType, value);
            }
        }
        public decimal SellPrice
        {
            get { return sellPrice; }
            set
            {
                SetProperty(ref sellPrice, value);
            }
        }
        public decimal Amount
        {
            get { return amount; }
            set
            {
                SetProperty(ref amount, value);
            }
        }
        /// <summary>
        /// Selecting a unit also sets DecimalDigits from that unit.
        /// </summary>
        public TrUnits? Unit
        {
            get { return unit; }
            set
            {
                SetProperty(ref unit, value);
                if(value is not null)
                    DecimalDigits = value.DecimalDigits;
            }
        }
        public TrWarehouses? Warehouse
        {
            get { return warehouse; }
            set
            {
                SetProperty(ref warehouse, value);
            }
        }
        TrWarehouses? warehouse;
        decimal amount;
        int uid;

        public event Action<IDialogResult>? RequestClose;
        /// <summary>
        /// Closing is always allowed, even while a save is still running.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Fills the form first and appends "products" last. As an async void handler it returns to
        /// the dialog host at its first incomplete await, and the remaining lists fill in while the
        /// dialog is showing.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            Cat = parameters.GetValue<TrCats>("cat");

            if (parameters.ContainsKey("isEdit"))
            {
                isEdit = true;
                preProduct = parameters.GetValue<ProductDto>("product");
                Name = preProduct.Product.Name;
                Identifier = preProduct.Product.Identifier;
                CountInBox = preProduct.Product.InBoxCount;
                Unit = preProduct.Product.BaseUnit;
                BuyPrices.AddRange(preProduct.Product.ProductPrices.Where(a => a.PriceSide == PriceSides.Buy));
                SellPrices.AddRange(preProduct.Product.ProductPrices.Where(a => a.PriceSide == PriceSides.Sell));
                // Runs the UId setter's duplicate check before the "products" list is appended
                // below.
                UId = preProduct.Product.UId;
                WarehouseItems.AddRange(preProduct.Product.FPMojudis!);
                WarehouseMojudis.AddRange(preProduct.Product.ProductWarehouseMojudis!);
                // Components are loaded only when editing, since only an existing product has an
                // id to look them up by.
                ProductComponents.AddRange(await productService.GetComponentsAsync(preProduct.Product.Id));
                if (preProduct.Product.ProductChars is not null)
                {
                    ProductChars.AddRange(preProduct.Product.ProductChars);
                }
                if (preProduct.Product.ProductVars is not null)
                {
                    ProductVars.AddRange(preProduct.Product.ProductVars);
                }
                NextPrinter = preProduct.Product.NextPrinter;
                DeactiveInCashier = preProduct.Product.DeactiveInCashier;
                Barcode = preProduct.Product.Barcode;
                AvoidCustomerDiscount = preProduct.Product.AvoidCustomerDiscount;
                TaxCode = preProduct.Product.TaxCode;
                ShouldContainTax = preProduct.Product.ShouldHaveTaxInFormalFactors;
                PubCode = preProduct.Product.PubTradeCode;
                Subject = "ویرایش محصول";
            }
            else
            {
                // New products start with the UId payload returned by GetLatestProductUId.
                UId = productService.GetLatestProductUId().Payload;
                Subject = "تعریف محصول جدید";
            }

            // Appended after the mode-specific setup, so the UId assignments above ran their check
            // before these products were present.
            Products.AddRange(parameters.GetValue<List<ProductDto>>("products"));

            // Each lookup list is awaited one call after another.
            PriceTypes.AddRange((await productService.GetPriceTypes()).Payload);
            Units.AddRange((await productService.GetUnits()).Payload);
            Warehouses.AddRange((await warehouseService.GetWarehouses()).Payload);
            Chars.AddRange(await productService.GetChars());
            Vars.AddRange(await productService.GetVars());
        }
    }
}
