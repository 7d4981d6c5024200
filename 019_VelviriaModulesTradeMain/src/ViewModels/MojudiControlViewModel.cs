/*
 * Finds products whose stock in a chosen warehouse has fallen below their minimum, and turns
 * selected shortages into a buy request or a transfer from the main warehouse. Warehouses are
 * loaded on each navigation. Search reads the per-product settings of the selected warehouse and
 * asks the average-price service for current stock. It keeps only the shortages and numbers them.
 * For a non-main warehouse it also records each product's stock in the main warehouse. BuyReq and
 * Transfer size every line to refill up to MaxMojudi. They pass the unsaved entity to another view
 * under the key "factor".
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Models.Dto;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using System.Collections.ObjectModel;
using Prism.Regions;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class MojudiControlViewModel : ViewModelBase, INavigationAware
    {
        TrWarehouses warehouse;

        private readonly IWarehouseService warehouseService;
        private readonly IAvgPriceService avgPriceService;
        private readonly IRegionManager regionManager;
        private readonly IDialogService dialogService;

        public TrWarehouses Warehouse
        {
            get { return warehouse; }
            // Clearing on every change keeps MojudiItems from showing rows of a previously
            // selected warehouse; a new Search is needed to refill it.
            set { SetProperty(ref warehouse, value); MojudiItems.Clear(); }
        }

        public DelegateCommand SearchCommand { get; set; }
        public DelegateCommand BuyReqCommand { get; set; }
        public DelegateCommand TransferCommand { get; set; }
        public DelegateCommand ShowNegativeCommand { get; set; }

        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();
        public ObservableCollection<ProductWarehouseMojudiDto> MojudiItems { get; set; } = new();
        /// <summary>
        /// Items are held as object; BuyReq and Transfer cast each one to
        /// ProductWarehouseMojudiDto, so only that type may be placed here.
        /// </summary>
        public ObservableCollection<object> SelectedMojudiItems { get; set; } = new();

        public MojudiControlViewModel(IWarehouseService warehouseService, IAvgPriceService avgPriceService,
            IRegionManager regionManager, IDialogService dialogService)
        {
            Title = "کنترل موجودی انبارها";
            SearchCommand = new(Search);
            BuyReqCommand = new(BuyReq);
            TransferCommand = new(Transfer);
            ShowNegativeCommand = new(ShowNegative);
            this.warehouseService = warehouseService;
            this.avgPriceService = avgPriceService;
            this.regionManager = regionManager;
            this.dialogService = dialogService;
        }

        void ShowNegative()
        {
            if (Warehouse == null)
            {
                dialogService.ShowMessageDialog("هشدار", "انبار انتخاب نشده است");
                return;
            }
            IDialogParameters parameters = new DialogParameters();
            parameters.Add("warehouse", Warehouse);
            // No callback is given, so nothing happens after the dialog closes.
            dialogService.ShowDialog("ShowNegativeMojudiDView", parameters, null);
        }

        void BuyReq()
        {
            if (SelectedMojudiItems.Count <= 0)
                return;
            // Each line refills the product to its maximum in its base unit. Example: MaxMojudi 50
            // and Mojudi 12 request 38.
            var articles = SelectedMojudiItems.Cast<ProductWarehouseMojudiDto>().Select(a => new TrBuyRequestArticles
            {
                ProductId = a.ProductWarehouseMojudi.ProductId,
                Product = a.ProductWarehouseMojudi.Product,
                Quantity = a.ProductWarehouseMojudi.MaxMojudi - a.Mojudi,
                UnitId = a.ProductWarehouseMojudi.Product.BaseUnitId,
            });
            // Expires 30 days after creation and records the current user as requester. Nothing is
            // saved here; the request is only passed to AddBuyRequestView.
            var buyReq = new TrBuyRequests
            {
                BuyRequestArticles = articles.ToList(),
                Date = DateTime.Now,
                ExpireDate = DateTime.Now.AddDays(30),
                Requester = ConstValues.User,
                WarehouseId = Warehouse.Id
            };
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("factor", buyReq);
            regionManager.RequestNavigate("ContentRegion", "AddBuyRequestView", parameters);
        }

        void Transfer()
        {
            if (SelectedMojudiItems.Count <= 0)
                return;
            var items = SelectedMojudiItems.Cast<ProductWarehouseMojudiDto>();

            // All or nothing: if any selected item needs more than the main warehouse holds, no
            // transfer is built. Example: MaxMojudi 50 and Mojudi 12 need at least 38 in the main
            // warehouse.
            if (items.Any(a => a.MainWarehouseMojudi < a.ProductWarehouseMojudi.MaxMojudi - a.Mojudi))
            {
                dialogService.ShowMessageDialog("هشدار", "موجودی انبار اصلی یک یا چند کالا برای انتقال انبار کافی نمی باشد");
                return;
            }

            var articles = items.Select(a => new TrWarehouseTransferArticles
            {
                Product = a.ProductWarehouseMojudi.Product,
                ProductId = a.ProductWarehouseMojudi.ProductId,
                Quantity = a.ProductWarehouseMojudi.MaxMojudi - a.Mojudi,
                UnitId = a.ProductWarehouseMojudi.Product.BaseUnitId,
                Unit = a.ProductWarehouseMojudi.Product.BaseUnit,
            });

            var transfer = new TrWarehouseTransfers
            {
                DestinationWarehouse = Warehouse,
                SourceWarehouse = Warehouses.FirstOrDefault(a => a.IsMain),
                TransferArticles = articles.ToList(),
                Date = DateTime.Now,
            };

            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("factor", transfer);
            // Sent as false alongside the newly built transfer.
            parameters.Add("isEdit", false);
            regionManager.RequestNavigate("ContentRegion","WarehouseTransferView",parameters);
        }

        async void Search()
        {
            if (Warehouse == null)
                return;
            MojudiItems.Clear();
            // The warehouse's per-product settings come first; their product ids decide which
            // stock levels are queried.
            var warehouseMojudis = await warehouseService.getProductWarehouseMojudis(Warehouse.Id);
            var ids = warehouseMojudis.Select(a => a.ProductId);
            var mojudis = await avgPriceService.GetProductMojudis(new AvgPriceRequest
            {
                ProductIds = ids,
                WarehouseId = Warehouse.Id,
            });
            var items = warehouseMojudis.Select(a => new ProductWarehouseMojudiDto
            {
                ProductWarehouseMojudi = a,
                Mojudi = mojudis.ContainsKey(a.ProductId) ? mojudis[a.ProductId] : 0
            }).ToList();
            // Only shortages remain. With MinMojudi 10, a stock of 9 is kept and a stock of 10 is
            // dropped.
            items = items.Where(a => a.Mojudi < a.ProductWarehouseMojudi.MinMojudi).ToList();
            // Rows are numbered 1 to n in the filtered order.
            items.ForEach(a => a.Row = items.IndexOf(a) + 1);
            // Main-warehouse stock is fetched only for a non-main warehouse. First throws if no
            // loaded warehouse is flagged IsMain.
            if (!Warehouse.IsMain)
            {
                var mainWarehouse = Warehouses.First(a => a.IsMain);
                // Only the shortage products are queried against the main warehouse, not every
                // configured product.
                var mainIds = items.Select(a => a.ProductWarehouseMojudi.ProductId);
                var mainMojudis = await avgPriceService.GetProductMojudis(new AvgPriceRequest
                {
                    ProductIds = mainIds,
                    WarehouseId = mainWarehouse.Id,
                });
                items.ForEach(a => a.MainWarehouseMojudi =
                    mainMojudis.ContainsKey(a.ProductWarehouseMojudi.ProductId) ? mainMojudis[a.ProductWarehouseMojudi.ProductId] : 0);
            }
            MojudiItems.AddRange(items);
        }

        public override bool IsRepeat => false;

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The warehouses are reloaded on every navigation to this view, replacing any loaded
            // before.
            var payload = (await warehouseService.GetWarehouses()).Payload;
            // Clearing happens after the await, so the previous list stays bound until the new
            // payload arrives.
            Warehouses.Clear();
            Warehouses.AddRange(payload);
        }
    }
}
