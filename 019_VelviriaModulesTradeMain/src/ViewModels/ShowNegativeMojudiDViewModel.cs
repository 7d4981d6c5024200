/*
 * Shows, for one warehouse, every product whose stock is below zero. When the dialog opens, the
 * caller's warehouse is read and all products are fetched. Their stock in that warehouse is then
 * requested from the average-price service. The negative entries become numbered rows in Result,
 * and IsBusy is true for the duration of the load.
 */
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class ShowNegativeMojudiDViewModel : BindableBase, IDialogAware
    {
        private TrWarehouses warehouse;
        private readonly IProductService productService;
        private readonly IAvgPriceService avgPriceService;

        /// <summary>
        /// Set while the stock query runs so the view can show it is loading.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public TrWarehouses Warehouse
        {
            get { return warehouse; }
            set { SetProperty(ref warehouse, value); }
        }
        /// <summary>
        /// Holds anonymous rows with Row, ProductName and Mojudi properties; the view binds to
        /// these names, which is why the element type is object.
        /// </summary>
        public ObservableCollection<object> Result { get; set; } = new();
        private bool isBusy;


        public ShowNegativeMojudiDViewModel(IProductService productService, IAvgPriceService avgPriceService)
        {
            this.productService = productService;
            this.avgPriceService = avgPriceService;
        }

        public string Title => "نمایش موجودی های منفی انبار";

        public event Action<IDialogResult>? RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }
        /// <summary>
        /// The caller must pass the warehouse under the key "warehouse"; its Id scopes the stock
        /// query.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            Warehouse = parameters.GetValue<TrWarehouses>("warehouse");
            IsBusy = true;
            // Products are fetched with an empty find request. The same list is used both for the
            // ids sent to the query and for looking up names afterwards.
            var products = productService.GetAllProducts(new ProductFindRequest());
            var productMojudis = await avgPriceService.GetProductMojudis(new AvgPriceRequest
            {
                ProductIds = products.Select(a => a.Id),
                WarehouseId = Warehouse.Id
            });
            // Rows are numbered from 1 after filtering. For example, stock {3: 5, 7: -2, 9: -1}
            // yields row 1 for product 7 with -2 and row 2 for product 9 with -1. A key with no
            // matching product gives a null name.
            Result.AddRange(productMojudis.Where(a => a.Value < 0).Select((a, i) => new { Row = i + 1, ProductName = products.FirstOrDefault(x => x.Id == a.Key)?.Name, Mojudi = a.Value }));
            IsBusy = false;

        }
    }
}
