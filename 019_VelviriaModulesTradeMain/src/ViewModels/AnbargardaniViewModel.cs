/*
 * Runs the Anbargardani screen. The user picks a warehouse and a PersianDateTime date, Search
 * builds one AGDto row per product, the user enters counted quantities in the grid, and Submit
 * saves the rows. OnNavigatedTo must run first, because it fills Warehouses, which is used for
 * selection and by ShowList. Search records the warehouse it used in searchedWarehouseId, and
 * Submit writes that id. ShowList opens the list dialog and, on Yes, sets Date and Warehouse from
 * the returned parameters and runs Search again.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class AnbargardaniViewModel : ViewModelBase, INavigationAware
    {
        #region Fields

        private TrWarehouses warehouse;
        /// <summary>
        /// Set by Search and read by Submit. Saved rows therefore belong to the warehouse that
        /// produced MojudiItems, even if Warehouse is changed afterwards.
        /// </summary>
        private int searchedWarehouseId;
        private readonly IWarehouseService warehouseService;
        private readonly IAvgPriceService avgPriceService;
        private readonly IProductService productService;
        private readonly IDialogService dialogService;
        private readonly IMojudiService mojudiService;
        private List<TrProducts> allProducts = new();

        /// <summary>
        /// Starts as today's date in the current culture's short format. Search and Submit parse it
        /// with PersianDateTime.Parse and show a format warning if the parse throws.
        /// </summary>
        private string date = DateTime.Now.ToShortDateString();

        #endregion

        #region Properties
        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();
        public ObservableCollection<AGDto> MojudiItems { get; set; } = new();

        public string Date
        {
            get => date;
            set => SetProperty(ref date, value);
        }

        public TrWarehouses Warehouse
        {
            get => warehouse;
            set => SetProperty(ref warehouse, value);
        }

        public DelegateCommand SearchCommand { get; set; }
        public DelegateCommand<object> RowEdittedCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand ShowListCommand { get; set; }

        #endregion

        #region Ctor

        public AnbargardaniViewModel(IWarehouseService warehouseService, IAvgPriceService avgPriceService, IProductService productService, IDialogService dialogService, IMojudiService mojudiService)
        {
            Title = "انبارگردانی";

            SearchCommand = new DelegateCommand(Search);
            RowEdittedCommand = new DelegateCommand<object>(RowEditted);
            SubmitCommand = new DelegateCommand(Submit);
            ShowListCommand = new DelegateCommand(ShowList);

            this.warehouseService = warehouseService;
            this.avgPriceService = avgPriceService;
            this.productService = productService;
            this.dialogService = dialogService;
            this.mojudiService = mojudiService;
        }

        #endregion

        #region Methods

        private void ShowList()
        {
            dialogService.ShowDialog("AnbargardaniListDView", r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    Date = r.Parameters.GetValue<string>("date");
                    // First throws if the returned warehouseId is not in Warehouses, so
                    // OnNavigatedTo must already have loaded that list.
                    Warehouse = Warehouses.First(a => a.Id == r.Parameters.GetValue<int>("warehouseId"));

                    SearchCommand.Execute();
                }
            });
        }
        private async void Submit()
        {
            // There is nothing to save until Search has produced rows.
            if (!MojudiItems.Any())
                return;

            DateTime date;

            try
            {
                date = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
                return;
            }

            List<TrAnbargardani> result = new List<TrAnbargardani>();

            // Every row is saved, including rows whose count was left at zero.
            MojudiItems.ForEach(a =>
            {
                // IsInput is true when the counted quantity exceeds the stock figure. With Mojudi
                // 10 and AGQuantity 12, Contradiction is -2 and IsInput is true; with AGQuantity
                // 7, Contradiction is 3 and IsInput is false. Date keeps only the day part.
                result.Add(new TrAnbargardani()
                {
                    AGQuantity = a.AGQuantity,
                    Contradiction = a.Contradiction,
                    ProductId = a.Product.Id,
                    SaleMaliId = ConstValues.SaleMali.Id,
                    UserId = ConstValues.User.Id,
                    WarehouseId = searchedWarehouseId,
                    Date = date.Date,
                    IsInput = a.Mojudi < a.AGQuantity
                });
            });

            await warehouseService.InsertAnbargardani(result);

            dialogService.ShowMessageDialog("پیغام", "انبارگردانی با موفقیت ثبت شد");

            // Clearing the rows means a second Submit does nothing until Search runs again.
            MojudiItems.Clear();
        }
        private void RowEditted(object args)
        {
            if (args == null)
                return;

            var a = (CurrentCellEndEditEventArgs)args;

            // Runs after a cell edit ends. AGDto raises no change notifications, so the whole
            // collection is refreshed for Contradiction to follow the new AGQuantity.
            MojudiItems.Refresh();
        }
        private async void Search()
        {
            if (Warehouse == null)
                return;

            DateTime date;

            try
            {
                date = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch (Exception e)
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
                return;
            }

            // Rows are cleared only after the date parses, so a bad date keeps the previous
            // results on screen.
            MojudiItems.Clear();
            searchedWarehouseId = Warehouse.Id;

            var allProducts = await productService.GetSimpleProducts();

            var mojudis = await avgPriceService.GetProductMojudis(new AvgPriceRequest()
            {
                WarehouseId = Warehouse.Id,
                EndDate = date.Date
            });

            // Counts saved earlier for this warehouse and date prefill AGQuantity; products
            // without a saved count start at 0.
            var anbargardanis = await warehouseService.GetAnbargardani(Warehouse.Id, date);

            int row = 1;

            // Each mojudis entry is keyed by product id, and First throws if that id is missing
            // from the simple products list.
            foreach (var mojudi in mojudis)
            {
                var product = allProducts.First(a => a.Id == mojudi.Key);
                var old = anbargardanis.FirstOrDefault(a => a.ProductId == mojudi.Key)?.AGQuantity ?? 0;

                var a = new AGDto()
                {
                    Row = row,
                    AGQuantity = old,
                    Mojudi = mojudi.Value,
                    Product = product,
                    WarehouseName = Warehouse.Name
                };

                MojudiItems.Add(a);
                row++;
            }
            // In a second pass, products with no stock entry are appended with Mojudi and
            // AGQuantity of 0 and numbered after the others. With 3 stock rows, the first extra
            // product gets Row 4.
            var includedProductItems = MojudiItems.Select(a => a.Product.Id).ToList();


            if (allProducts.Any(x => !includedProductItems.Contains(x.Id)))
            {

                foreach (var item in allProducts.Where(a => !includedProductItems.Contains(a.Id)))
                {
                    MojudiItems.Add(new AGDto()
                    {
                        Row = MojudiItems.Count + 1,
                        AGQuantity = 0,
                        Mojudi = 0,
                        Product = item,
                        WarehouseName = Warehouse.Name,
                    });
                }
            }
        }

        #endregion

        #region Overrides
        public override bool IsRepeat => false;
        #endregion

        #region Implementations

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            var warehouses = await warehouseService.GetWarehouses();

            Warehouses.AddRange(warehouses.Payload);

            // Loads products with their Cat navigation through EF Core Include into the
            // allProducts field.
            allProducts = productService.GetAllProducts(new Models.Dtos.ProductFindRequest()).Include(a => a.Cat).ToList();
        }

        #endregion

        #region Class

        public class AGDto
        {
            public int Row { get; set; }
            public string WarehouseName { get; set; }
            public TrProducts Product { get; set; }
            public decimal Mojudi { get; set; }
            public decimal AGQuantity { get; set; }
            /// <summary>
            /// Positive when the stock figure exceeds the counted quantity, and negative when the
            /// count is higher.
            /// </summary>
            public decimal Contradiction => Mojudi - AGQuantity;
        }

        #endregion
    }
}
