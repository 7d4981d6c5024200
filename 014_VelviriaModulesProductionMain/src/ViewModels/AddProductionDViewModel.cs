/*
 * Backs a Prism dialog that records one production run: the user picks a product, a formula, a
 * warehouse, a date and a quantity. The view model then loads that formula's component rows and
 * preset costs, and keeps their per-unit and total prices in step with Quantity. Setting Product,
 * Warehouse or Formula triggers the class's own property-changed handler, which fetches stock and
 * average prices from the trade service, rebuilds ProductComponents and Costs, and raises Quantity
 * so all totals are recomputed. Grid edits, added rows and cost changes feed back through the same
 * Quantity notification. Submit checks warehouse access, optional stock sufficiency and the
 * Persian date, builds a PrProduction with articles and costs, saves it through the production
 * service, prints a Stimulsoft report and closes the dialog with the saved record.
 */
using System;
using System.Threading;
using System.Collections.ObjectModel;
using Syncfusion.UI.Xaml.Grid;
using Velviria.Libs.Core.Extensions;
using Prism.Mvvm;
using System.ComponentModel;
using Velviria.Modules.Production.Data.Models;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Prism.Services.Dialogs;
using Velviria.Modules.Production.Data.Service.Contracts;
using PersianDateTime;
using Prism.Commands;
using Velviria.Models.Dtos.Common.Response;
using System.Linq;
using Velviria.Libs.Core.Events;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.Data.Extensions;
using Velviria.Models.Dtos.Production;
using Velviria.Libs.Data;
using Velviria.Models.Helpers.Extensions;
using Stimulsoft.Base.Drawing;
using Prism.Common;
using PersianCalendar = System.Globalization.PersianCalendar;
using Velviria.Models.Enums.Entities;

namespace Velviria.Modules.Production.Main.ViewModels
{
    /// <summary>
    /// Implements IDialogAware so the Prism dialog service can host it: OnDialogOpened fills the
    /// lookup lists, and RequestClose hands back the saved production under the "production" key.
    /// </summary>
    internal class AddProductionDViewModel : BindableBase, IDialogAware
    {
        private readonly ISharedTradeServices tradeService;
        private readonly IProductionService productionService;
        private readonly IDialogService dialogService;
        private readonly ISharedAccountService sharedAccountService;

        private TrWarehouses warehouse;
        private ProductDto product;
        /// <summary>
        /// Stock per product id for the selected product in Warehouse, replaced by
        /// GetProductMojudiTask each time product, warehouse or formula triggers a reload.
        /// </summary>
        private Dictionary<int, decimal> mojudis = new();
        /// <summary>
        /// Stock of the produced product, taken from the last entry GetProductMojudiTask receives;
        /// an empty response gives 0.
        /// </summary>
        private decimal mojudi;
        private decimal unitPrice;
        private decimal totalPrice;
        private ComponentDto productComponent;
        private string formula;
        private bool isBusy;
        /// <summary>
        /// Starts at 1, so the first component load yields requirements and totals for a single
        /// unit.
        /// </summary>
        private decimal quantity = 1;
        /// <summary>
        /// Kept as text; every use parses it with PersianDateTime.Parse, so it must be in a form
        /// that parser accepts, and Submit shows a message and stops when it is not.
        /// </summary>
        private string date = DateTime.Now.ToShortDateString();
        private TrWarehouses comWarehouse;
        /// <summary>
        /// Guards RowEdited against re-entry while it updates a row and raises Quantity.
        /// </summary>
        private bool isBusyAddNewRow;
        private decimal costValue;
        private AccountDto costAccount;
        private string costDesc;
        /// <summary>
        /// Preset costs for the current product across all its formulas; only entries whose formula
        /// name matches Formula, ignoring case and surrounding spaces, are copied into Costs.
        /// </summary>
        private List<PrFormulaCosts> allCosts = new();
        private ProductionCostDto cost;

        public ProductionCostDto Cost
        {
            get => cost;
            set => SetProperty(ref cost, value);
        }

        /// <summary>
        /// CostAccount, CostValue and CostDesc are the entry fields for one cost row; AddCost reads
        /// them and then resets them.
        /// </summary>
        public AccountDto CostAccount
        {
            get => costAccount;
            set => SetProperty(ref costAccount, value);
        }

        public string CostDesc
        {
            get => costDesc;
            set => SetProperty(ref costDesc, value);
        }

        public decimal CostValue
        {
            get => costValue;
            set => SetProperty(ref costValue, value);
        }

        public TrWarehouses ComWarehouse
        {
            get => comWarehouse;
            set => SetProperty(ref comWarehouse, value);
        }

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        public string Formula
        {
            get => formula;
            set => SetProperty(ref formula, value);
        }

        public string Date
        {
            get => date;
            set => SetProperty(ref date, value);
        }

        public ComponentDto ProductComponent
        {
            get => productComponent;
            set => SetProperty(ref productComponent, value);
        }

        /// <summary>
        /// Price of one unit of product: the sum of component AvgPrice values plus cost unit
        /// prices, set by GetComponents and by the Quantity branch of the handler.
        /// </summary>
        public decimal UnitPrice
        {
            get => unitPrice;
            set => SetProperty(ref unitPrice, value);
        }

        /// <summary>
        /// rowIndex is the row index in ProductComponents. Average price and stock are fetched for the
        /// newly chosen component in that row's warehouse.
        /// </summary>
        internal async void ComponentUpdated(int rowIndex, TrProducts product)
        {
            // The row object is read before the awaits so the same object can be matched
            // afterwards, even if the list changed meanwhile.
            var item = ProductComponents[rowIndex];
            var avgPrices = await tradeService.GetAvgPrices(new() { ProductIds = new[] { product.Id } });
            // Stock is requested for the row's own warehouse, so the row must already have a
            // Warehouse.
            var mojudis =
                await tradeService.GetProductMojudis(new()
                {
                    ProductIds = new List<int> { product.Id },
                    WarehouseId = item.Warehouse.Id
                });
            // A component with no entry in the average price response is priced at 0.
            decimal avg = 0;
            if (avgPrices.ContainsKey(product.Id))
                avg = Convert.ToDecimal(avgPrices[product.Id]);
            // ProductComponents can change while the two awaits above run, so the row is checked
            // to still be in the list before use.
            if (ProductComponents.Contains(item))
            {
                if (item != null)
                {
                    item.Component = product;
                    // AvgPrice holds the component's cost for one unit of the product: its average
                    // price times the units needed per product. For example, an average of 2.5
                    // with UnitRequirement 4 gives 10. With a Quantity of 3, TotalAvgPrice is
                    // 30.
                    item.AvgPrice = avg * item.UnitRequirement;
                    item.Mojudi = mojudis.ContainsKey(product.Id) ? mojudis[product.Id] : 0;
                    item.TotalAvgPrice = item.AvgPrice * Quantity;

                    ProductComponents.NotifyItemUpdated(item, item);
                }
            }
        }

        /// <summary>
        /// Handles a row added in the grid by pricing it from its component's average price; rows
        /// without a component are ignored.
        /// </summary>
        internal async void RowAdded(ComponentDto data)
        {
            if (data.Component == null)
                return;
            var avgPrices = await tradeService.GetAvgPrices(new()
            {
                ProductIds = new[] { data.Component.Id }
            });
            decimal avg = 0;
            if (avgPrices.ContainsKey(data.Component.Id))
                avg = Convert.ToDecimal(avgPrices[data.Component.Id]);
            // The new row is taken to be the last in ProductComponents; here AvgPrice is the plain
            // average with no UnitRequirement factor applied.
            var item = ProductComponents.Last();
            if (item != null)
            {
                item.AvgPrice = avg;
                item.Quantity = Quantity;
                ProductComponents.NotifyItemUpdated(item, item);
            }
        }

        /// <summary>
        /// Cost of the whole run: the sum of component TotalAvgPrice values plus the sum of cost
        /// TotalPrice values.
        /// </summary>
        public decimal TotalPrice
        {
            get => totalPrice;
            set => SetProperty(ref totalPrice, value);
        }

        /// <summary>
        /// A change here runs the recalculation branch of the handler; other methods raise this
        /// name on purpose to force that recalculation.
        /// </summary>
        public decimal Quantity
        {
            get => quantity;
            set => SetProperty(ref quantity, value);
        }

        public decimal Mojudi
        {
            get => mojudi;
            set => SetProperty(ref mojudi, value);
        }

        public TrWarehouses Warehouse
        {
            get => warehouse;
            set => SetProperty(ref warehouse, value);
        }

        public ObservableCollection<string> Formulas { get; set; } = new();

        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();

        public ObservableCollection<ProductDto> Products { get; set; } = new();

        /// <summary>
        /// Grid rows; rows loaded from a formula have IsOriginal set, and the Quantity branch
        /// rescales every row from its per-unit values.
        /// </summary>
        public ObservableCollection<ComponentDto> ProductComponents { get; set; } = new();

        public ObservableCollection<TrProducts> AllProducts { get; set; } = new();

        public ObservableCollection<ProductionCostDto> Costs { get; set; } = new();

        public ObservableCollection<AccountDto> Accounts { get; set; } = new();

        public ProductDto Product
        {
            get => product;
            set => SetProperty(ref product, value);
        }

        public DelegateCommand<object> RowEditedCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand<ComponentDto> RemoveComponentCommand { get; set; }
        public DelegateCommand<ProductionCostDto> RemoveCostCommand { get; set; }
        public DelegateCommand AddCostCommand { get; set; }

        public AddProductionDViewModel(ISharedTradeServices tradeService,
            IProductionService productionService,
            IDialogService dialogService, ISharedAccountService sharedAccountService)
        {
            this.tradeService = tradeService;
            this.productionService = productionService;
            this.dialogService = dialogService;
            this.sharedAccountService = sharedAccountService;
            // Subscribing to its own PropertyChanged is what turns setter changes into data loads
            // and recalculations.
            this.PropertyChanged += AddProductionDViewModel_PropertyChanged;
            SubmitCommand = new DelegateCommand(Submit);
            RowEditedCommand = new DelegateCommand<object>(RowEdited);
            RemoveComponentCommand = new DelegateCommand<ComponentDto>(RemoveComponent);
            AddCostCommand = new DelegateCommand(AddCost);
            RemoveCostCommand = new DelegateCommand<ProductionCostDto>(RemoveCost);
        }

        /// <summary>
        /// Raising Quantity after the removal recomputes TotalPrice and UnitPrice without the
        /// removed cost.
        /// </summary>
        private async void RemoveCost(ProductionCostDto dto)
        {
            if (dto != null)
            {
                Costs.Remove(dto);
                RaisePropertyChanged(nameof(Quantity));
            }
        }

        private void AddCost()
        {
            // A cost needs an account and a positive value; otherwise a message dialog is shown
            // and nothing changes.
            if (CostAccount == null || CostValue <= 0)
            {
                this.dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
                return;
            }


            // Costs are unique per account: a cost for an account already listed replaces that
            // row's unit price and description instead of adding a row. For example, an existing
            // 500 replaced with CostValue 700 at Quantity 3 gets TotalPrice 2100.
            var exist = Costs.FirstOrDefault(a => a.Cost.Account.Id == CostAccount.Account.Id);
            if (exist != null)
            {
                // The `with` expression builds a new CostDto record that keeps the existing
                // Account.
                exist.Cost = exist.Cost with
                {
                    UnitPrice = CostValue,
                    Desc = CostDesc
                };
                exist.TotalPrice = exist.Cost.UnitPrice * Quantity;
                Costs.NotifyItemUpdated(exist, exist);
            }
            else
            {
                // A new row is numbered Costs.Count + 1, so the first cost gets 1.
                ProductionCostDto item = new(new CostDto(CostAccount.Account, CostValue, CostDesc), Costs.Count + 1);
                item.TotalPrice = item.Cost.UnitPrice * quantity;
                Costs.Add(item);
            }

            // Raising Quantity refreshes every cost total and the dialog's TotalPrice and
            // UnitPrice; the entry fields are then cleared for the next cost.
            RaisePropertyChanged(nameof(Quantity));
            CostAccount = null;
            CostValue = 0;
            CostDesc = string.Empty;
        }

        /// <summary>
        /// Quantity is not raised here, so TotalPrice and UnitPrice keep their values until the
        /// next recalculation.
        /// </summary>
        private void RemoveComponent(ComponentDto obj)
        {
            if (obj == null) return;
            ProductComponents.Remove(obj);
        }

        private void RowEdited(object obj)
        {
            // Ignores a null parameter and any call that arrives while a previous edit is still
            // being handled.
            if (obj == null || isBusyAddNewRow) return;
            isBusyAddNewRow = true;
            // The command parameter has to be the grid's CurrentCellEndEditEventArgs, or the cast
            // throws before the try block.
            var args = (CurrentCellEndEditEventArgs)obj;
            try
            {
                // The list index is the grid row index minus 2, so grid row 2 maps to
                // ProductComponents[0]; an index out of range ends in the empty catch and the row
                // is left unchanged.
                var edited = ProductComponents[args.RowColumnIndex.RowIndex - 2];
                // ComponentUpdated is async void and not awaited, so its price and stock update
                // completes after this method has moved on.
                this.ComponentUpdated(ProductComponents.IndexOf(edited), edited.Component);
                edited.Quantity = Quantity;
                if (edited != null)
                {
                    ProductComponents.NotifyItemUpdated(edited, edited);
                }
            }
            catch { }

            ProductComponents.OrderBy(a => a.IsOriginal).ThenBy(a => a.Row);
            ProductComponents.Refresh();
            // Raising Quantity recalculates Requirement and TotalAvgPrice for every row and then
            // the totals.
            RaisePropertyChanged(nameof(Quantity));
            isBusyAddNewRow = false;
        }

        private async void Submit()
        {
            // Requires a product, a positive quantity and a warehouse; otherwise it returns
            // without a message.
            if (Product == null || Quantity <= 0 || Warehouse == null) return;

            // Access is checked only when some warehouse involved is not open to all users; each
            // restricted warehouse must list the current user in WarehouseAccesses, and the first
            // that does not shows a message and stops the submit.
            if (ProductComponents.Any(a => !a.Warehouse.HasAccessForAllUsers) || !Warehouse.HasAccessForAllUsers)
            {
                var warehouses = ProductComponents.Select(a => a.Warehouse).ToList();
                warehouses.Add(Warehouse);
                foreach (var item in warehouses.Where(a => !a.HasAccessForAllUsers))
                {
                    if (!item.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id))
                    {
                        this.dialogService.ShowMessageDialog("هشدار", "شما دسترسی کار با انبار " + item.Name + " را ندارید");
                        return;
                    }
                }
            }
            // Stock sufficiency is enforced only when the settings hold a CheckInventory entry
            // whose BoolValue is true; missing settings or a missing entry count as false.
            if (ConstValues.Settings?.FirstOrDefault(a => a.Key == "CheckInventory")?.BoolValue ?? false)
            {
                if (ProductComponents.Any(a => a.Mojudi < a.Requirement))
                {
                    // Lists every component whose stock is below its requirement, with both
                    // numbers, one component per line.
                    var mojudiErr = string.Join("\n", ProductComponents.Where(a => a.Mojudi < a.Requirement).Select(a => $"{a.Component.Name} -> مورد نیاز: {a.Requirement}, موجودی: {a.Mojudi}"));

                    this.dialogService.ShowMessageDialog("هشدار", "موجودی کالای جزء کافی نمی باشد \n " + mojudiErr);
                    return;
                }
            }
            DateTime date;
            try
            {
                // The date text is parsed as a Persian calendar date and converted; a parse
                // failure shows a message and aborts before anything is saved.
                date = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch (Exception)
            {
                this.dialogService.ShowMessageDialog("هشدار", "تاریخ بدرستی انتخاب نشده است");
                return;
            }

            // Articles are numbered from 1 in list order; each takes the row's per-unit AvgPrice
            // as Price, its Requirement as Quantity and its TotalAvgPrice as TotalPrice.
            PrProduction production = new PrProduction()
            {
                Date = date,
                Desc = "بابت تولید",
                ProductionReason = ProductionReasons.ProductionLine,
                ProductId = Product.Product.Id,
                Quantity = Quantity,
                Product = Product.Product,
                Time = DateTime.Now.TimeOfDay,
                Warehouse = Warehouse,
                WarehouseId = Warehouse.Id,
                UserId = ConstValues.User.Id,
                UId = productionService.GetLatestProductionUId(),
                SaleMaliId = ConstValues.SaleMali.Id,
                ProductionArticles = ProductComponents.Select(a => new PrProductionArticles()
                {
                    ComponentId = a.Component.Id,
                    Component = a.Component,
                    Desc = "کالای جزء",
                    Price = a.AvgPrice,
                    Quantity = a.Requirement,
                    Row = ProductComponents.IndexOf(a) + 1,
                    Warehouse = a.Warehouse,
                    WarehouseId = a.Warehouse.Id,
                    TotalPrice = a.TotalAvgPrice
                }).ToList(),
                ProductionCosts = Costs.Select(a => new PrProductionCosts()
                {
                    Account = a.Cost.Account,
                    AccountId = a.Cost.Account.Id,
                    Desc = a.Cost.Desc,
                    TotalPrice = a.TotalPrice,
                    UnitPrice = a.Cost.UnitPrice
                }).ToList(),
            };
            // Price is the cost of one product unit and TotalPrice the cost of the run. For
            // example, components at 10 and 4 per unit with one cost of 6 and Quantity 3 give
            // Price 20 and TotalPrice 30 + 12 + 18 = 60.
            production.Price = production.ProductionArticles.Sum(a => a.Price) + Costs.Sum(a => a.Cost.UnitPrice);
            production.TotalPrice = production.ProductionArticles.Sum(a => a.TotalPrice) + Costs.Sum(a => a.TotalPrice);

            // On success the returned payload replaces the local object, and that payload is what
            // gets printed and returned to the caller; on failure the service message is shown and
            // the dialog stays open.
            var response = await productionService.ProductWithDoc(production);

            if (response.Status == ResponseStatus.Successful)
            {
                production = response.Payload;
            }
            else
            {
                this.dialogService.ShowMessageDialog("هشدار", "اشکال در ثبت فرایند تولید: \n " + response.Message);
                return;
            }
            DialogParameters keys = new()
            {
                { "production", production }
            };
            // Print runs before RequestClose, using the saved production together with the current
            // grid rows and costs.
            this.Print(production);
            RequestClose(new DialogResult(ButtonResult.Yes, keys));
        }

        private void Print(PrProduction production)
        {
            // The template path is relative, so it resolves against the process's current
            // directory.
            string path = "Reports/ProductionPrint.mrt";
            Stimulsoft.Report.StiReport report = new();
            report.Load(path);
            report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
            report.Dictionary.Variables["Date"].Value = production.Date.ConvertMiladiToShamsi();
            report.Dictionary.Variables["UId"].Value = production.UId.ToString();
            report.Dictionary.Variables["Product"].Value = production.Product.Name;
            report.Dictionary.Variables["Quantity"].Value = $"{production.Quantity.ConvertDecimalToString()} {production.Product.BaseUnit.Name}";
            // Cost per produced unit: all article and cost totals divided by the production's
            // Quantity; for example, 60 over 3 gives 20.
            report.Dictionary.Variables["EndPrice"].Value = ((production.ProductionArticles.Sum(a => a.TotalPrice) + production.ProductionCosts.Sum(a => a.TotalPrice)) / production.Quantity).ConvertDecimalToString();
            // This total covers components only, while FinalEndPrice below adds the cost totals.
            report.Dictionary.Variables["TotalEndPrice"].Value = production.ProductionArticles.Sum(a => a.TotalPrice).ConvertDecimalToString();
            // These per-unit and requirement sums are read from the live ProductComponents and
            // Costs collections rather than from the saved production.
            report.Dictionary.Variables["TotalUnitEndPrice"].Value = ProductComponents.Sum(x => x.AvgPrice).ConvertDecimalToString();
            report.Dictionary.Variables["TotalRequired"].Value = ProductComponents.Sum(x => x.Requirement).ConvertDecimalToString();
            report.Dictionary.Variables["FinalEndPrice"].Value = (production.ProductionArticles.Sum(a => a.TotalPrice) + production.ProductionCosts.Sum(a => a.TotalPrice)).ConvertDecimalToString();
            report.Dictionary.Variables["TotalUnitRequired"].Value = ProductComponents.Sum(x => x.UnitRequirement).ConvertDecimalToString();
            report.Dictionary.Variables["TotalUnitPrice"].Value = Costs.Sum(x => x.Cost.UnitPrice).ConvertDecimalToString();
            report.Dictionary.Variables["TotalPrice"].Value = Costs.Sum(a => a.TotalPrice).ConvertDecimalToString();
            // Costs and Items are registered as business objects for the template, with every
            // amount preformatted as a string.
            report.RegBusinessObject("Costs", Costs.Select(a => new
            {
                Desc = a.Cost.Account.Desc,
                CostDesc = a.Cost.Desc,
                UnitPrice = a.Cost.UnitPrice.ConvertDecimalToString(),
                TotalPrice = a.TotalPrice.ConvertDecimalToString()
            }));
            report.RegBusinessObject("Items", ProductComponents.Select(a => new
            {
                Desc = a.Component.Name,
                UnitPrice = a.AvgPrice.ConvertDecimalToString(),
                TotalPrice = a.TotalAvgPrice.ConvertDecimalToString(),
                Quantity = 0,
                Qnt = $"{a.Requirement.ConvertDecimalToString()} {a.Component.BaseUnit.Name}",
                QntUnit = $"{a.UnitRequirement.ConvertDecimalToString()} {a.Component.BaseUnit.Name}"
            }));
            report.RenderWithWpf(true);
            report.ShowWithWpf();
        }

        /// <summary>
        /// Has two branches: a change to Product, Warehouse or Formula reloads the component rows
        /// and preset costs, and a change to Quantity rescales all rows and totals. It is async
        /// void, so other notifications can arrive while a reload is awaiting.
        /// </summary>
        private async void AddProductionDViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Product) || e.PropertyName == nameof(Warehouse) || e.PropertyName == nameof(Formula))
            {
                // A fresh token source is created for each call and is not shared with other
                // calls.
                CancellationTokenSource cancellationSource = new CancellationTokenSource();
                if (e.PropertyName == nameof(Product))
                {
                    // Changing the product rebuilds the formula list from the distinct formula
                    // names and selects the first one, if any. That selection raises Formula again.
                    Formulas.Clear();
                    Formulas.AddRange(Product?.Product?.ProductComponents?.Select(a => a.Name).Distinct() ?? Enumerable.Empty<string>());
                    Formula = Formulas.FirstOrDefault();
                }
                // A load needs a product, a warehouse and a non-empty formula; until all three are
                // set nothing is fetched.
                if (Product != null && Warehouse != null && !string.IsNullOrEmpty(Formula))
                {
                    // A call that finds a load in progress returns without loading. After a
                    // Product change, the nested Formula notification can start the load and reach
                    // its first await, so the outer Product call then stops here; if the first
                    // formula name equals the old one, no notification fires and the Product call
                    // loads itself.
                    if (IsBusy)
                    {
                        cancellationSource.Cancel();
                        return;
                    }

                    IsBusy = true;
                    // Stock of the produced product in Warehouse up to Date is fetched first; this
                    // also sets Mojudi.
                    mojudis = await GetProductMojudiTask(Product.Product.Id, Date, cancellationSource);
                    // Rows are replaced by the formula's rows, so any rows added by hand are
                    // dropped.
                    ProductComponents.Clear();
                    ProductComponents.AddRange(await GetComponents(Product.Product, Formula, cancellationSource));
                    // Raising Quantity runs the recalculation branch so the totals include the new
                    // rows.
                    RaisePropertyChanged(nameof(Quantity));
                    if (Product != null)
                    {
                        allCosts = await productionService.GetCosts(Product.Product.Id);
                        Costs.Clear();
                        // When no preset cost matches the formula, Costs stays empty after the
                        // Clear above.
                        if (allCosts.Any(a => a.FormulaName.Trim().ToLower() == Formula.Trim().ToLower()))
                        {
                            // Preset costs are numbered from 1 in the order returned, and each
                            // total is unit price times Quantity; for example, 250 with Quantity 4
                            // gives 1000.
                            var list = allCosts.Where(a => a.FormulaName.Trim().ToLower() == Formula.Trim().ToLower())
                                .Select((a, i) => new ProductionCostDto(new CostDto(a.Account, a.UnitPrice, a.Desc), i + 1))
                                .ToList();
                            list.ForEach(a =>
                            {
                                a.TotalPrice = a.Cost.UnitPrice * Quantity;
                            });
                            Costs.AddRange(list);
                            RaisePropertyChanged(nameof(Quantity));
                        }
                    }
                    IsBusy = false;
                }
            }
            else if (e.PropertyName == nameof(Quantity))
            {
                // Every row is rescaled from its per-unit values: UnitRequirement 0.5 and AvgPrice
                // 8 with Quantity 6 give Requirement 3 and TotalAvgPrice 48.
                foreach (var item in ProductComponents)
                {
                    item.Requirement = Quantity * item.UnitRequirement;
                    item.TotalAvgPrice = Quantity * item.AvgPrice;
                }
                ProductComponents.Refresh();
                Costs.ForEach(a =>
                {
                    a.TotalPrice = a.Cost.UnitPrice * Quantity;
                });
                Costs.Refresh();
                // The totals are recomputed only after all rows and costs carry the new Quantity.
                TotalPrice = ProductComponents.Sum(a => a.TotalAvgPrice) + Costs.Sum(a => a.TotalPrice);
                UnitPrice = ProductComponents.Sum(a => a.AvgPrice) + Costs.Sum(a => a.Cost.UnitPrice);
            }
        }

        /// <summary>
        /// Builds the grid rows for one formula of a product, fetching average prices and stock per
        /// warehouse, and sets UnitPrice and TotalPrice from the result.
        /// </summary>
        private async Task<IEnumerable<ComponentDto>> GetComponents(TrProducts product, string formula, CancellationTokenSource cancellationSource)
        {
            if (cancellationSource.IsCancellationRequested)
            {
                cancellationSource.Cancel();
            }

            // Formula rows are matched by exact name here, unlike the trimmed, case-insensitive
            // match used for preset costs.
            var components = product.ProductComponents.Where(a => a.Name == formula).ToList();

            Dictionary<int, double> avgPrices = new();
            Dictionary<(int?, int), decimal> mojudis = new();
            // Components are grouped by WarehouseId, so one average price request and one stock
            // request are sent for each warehouse.
            foreach (var group in components.GroupBy(a => a.WarehouseId).Select(a => a.ToList()))
            {
                AvgPriceRequest productAvgPriceRequest = new AvgPriceRequest
                {
                    EndDate = PersianDateTime.Parse(Date).ToDateTime(),
                    ProductIds = group.Select(a => a.ComponentId)
                };
                // The stock request is limited to the group's warehouse; both requests end at the
                // parsed Date.
                AvgPriceRequest productMojudiPriceRequest = new AvgPriceRequest
                {
                    EndDate = PersianDateTime.Parse(Date).ToDateTime(),
                    ProductIds = group.Select(a => a.ComponentId),
                    WarehouseId = group.FirstOrDefault()?.WarehouseId
                };
                var avgs = await tradeService.GetAvgPrices(productAvgPriceRequest);
                var mojs = await tradeService.GetProductMojudis(productMojudiPriceRequest);
                foreach (var item in avgs)
                {
                    // Average prices are keyed by component id alone, so a component listed under
                    // two warehouses keeps the value from the last group.
                    avgPrices[item.Key] = item.Value;
                }
                foreach (var item in mojs)
                {
                    // Stock is keyed by the (warehouse, component) pair; each pair arrives once,
                    // since keys within one response are unique and each group has its own
                    // warehouse.
                    mojudis.Add((productMojudiPriceRequest.WarehouseId, item.Key), item.Value);
                }
            }
            List<ComponentDto> result = new List<ComponentDto>();
            components.ToList().ForEach(a =>
            {
                // A row's AvgPrice is the component's average price times its per-unit quantity,
                // with a missing price counting as 0. For example, average 12 and 0.25 per unit
                // give 3; with a run Quantity of 4 the row's Requirement is 1 and TotalAvgPrice
                // 12.
                var price = a.Quantity * (avgPrices.ContainsKey(a.ComponentId) ? Convert.ToDecimal(avgPrices[a.ComponentId]) : 0);
                result.Add(new ComponentDto()
                {
                    Component = a.Component,
                    AvgPrice = price,
                    Mojudi = mojudis.ContainsKey((a.WarehouseId, a.ComponentId)) ? mojudis[(a.WarehouseId, a.ComponentId)] : 0,
                    Requirement = Quantity * a.Quantity,
                    UnitRequirement = a.Quantity,
                    BaseRequirement = Quantity * a.Quantity,
                    Warehouse = a.Warehouse,
                    IsOriginal = true,
                    TotalAvgPrice = price * Quantity
                });
            });

            // When called from the handler, Costs still holds the previous formula's costs here,
            // since it is cleared afterwards; the later Quantity notification recomputes both
            // totals.
            UnitPrice = result.Sum(a => a.AvgPrice) + Costs.Sum(a => a.Cost.UnitPrice);
            TotalPrice = result.Sum(a => a.TotalAvgPrice) + Costs.Sum(a => a.TotalPrice);
            return result;
        }

        public string Title => "تولید جدید";

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Closing is never blocked, including before a submit.
        /// </summary>
        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Fetches stock for one product in Warehouse up to the parsed date, stores it in Mojudi
        /// and returns the per-product map; with no Warehouse the request carries no warehouse id.
        /// </summary>
        private async Task<Dictionary<int, decimal>> GetProductMojudiTask(int id, string pdate, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested)
            {
                cts.Cancel();
            }
            DateTime date = PersianDateTime.Parse(pdate).ToDateTime();
            var productMojudis = await tradeService.GetProductMojudis(new AvgPriceRequest
            {
                ProductIds = new List<int> { id },
                WarehouseId = Warehouse?.Id,
                EndDate = date
            });
            // With a single product requested the map holds at most one entry, so this is that
            // product's stock, or 0 when the map is empty.
            Mojudi = productMojudis.LastOrDefault().Value;
            return productMojudis;
        }

        /// <summary>
        /// Fills the lookup lists each time the dialog opens, appending to whatever they hold; only
        /// accounts without children are offered for costs.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            Accounts.AddRange((await sharedAccountService.GetRawAccountsWithParent(true)).Result.Where(a => a.Children == null || a.Children.Count() == 0));
            Warehouses.AddRange((await tradeService.GetWarehouses()).Result);
            AllProducts.AddRange(await tradeService.GetSimpleProducts(ProductTypes.Goods));
            Products.AddRange(await tradeService.GetProductionProducts());
        }
    }
}
