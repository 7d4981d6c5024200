using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    /// <summary>One row of the average-cost correction report: the service's row plus the product name and Shamsi date.</summary>
    public class AvgPriceCorrectionRow
    {
        public string ProductName { get; set; }
        public TransactionTypes TxType { get; set; }
        public int TxId { get; set; }
        public string Date { get; set; }
        public decimal AvgPrice { get; set; }
    }

    /// <summary>
    /// Report of the average cost in effect at each transaction of the selected products
    /// ("اصلاح بهای تمام شده"), through IAvgPriceService.GetCorrectionAvgPrices.
    /// </summary>
    internal class AvgPriceCorrectionViewModel : ViewModelBase, INavigationAware
    {
        private readonly IAvgPriceService avgPriceService;
        private readonly IProductService productService;
        private readonly IDialogService dialogService;
        bool isLoaded;

        public string FromDate { get; set; } = Libs.Data.ConstValues.SaleMali?.From?.ConvertMiladiToShamsi() ?? "";
        public string EndDate { get; set; } = Libs.Data.ConstValues.SaleMali?.Until?.ConvertMiladiToShamsi() ?? "";

        public ObservableCollection<TrProducts> Products { get; set; } = new();
        public ObservableCollection<object> SelectedProducts { get; set; } = new();
        public ObservableCollection<AvgPriceCorrectionRow> Result { get; set; } = new();

        public DelegateCommand ShowCommand { get; set; }

        public AvgPriceCorrectionViewModel(IAvgPriceService avgPriceService, IProductService productService,
            IDialogService dialogService)
        {
            Title = "اصلاح بهای تمام شده";
            this.avgPriceService = avgPriceService;
            this.productService = productService;
            this.dialogService = dialogService;
            ShowCommand = new(Show);
        }

        async void Show()
        {
            DateTime? from = null, until = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(FromDate))
                    from = global::PersianDateTime.PersianDateTime.Parse(FromDate).ToDateTime();
                if (!string.IsNullOrWhiteSpace(EndDate))
                    until = global::PersianDateTime.PersianDateTime.Parse(EndDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ وارد شده صحیح نمی باشد");
                return;
            }

            // No selection means every product.
            var selected = SelectedProducts.OfType<TrProducts>().ToList();
            var ids = (selected.Count > 0 ? selected : Products.ToList()).Select(a => a.Id).ToList();
            var names = Products.ToDictionary(a => a.Id, a => a.Name);

            Result.Clear();
            var rows = await avgPriceService.GetCorrectionAvgPrices(ids, from, until);
            foreach (var a in rows)
            {
                Result.Add(new AvgPriceCorrectionRow
                {
                    ProductName = names.TryGetValue(a.ProductId, out var n) ? n : a.ProductId.ToString(),
                    TxType = a.TxType,
                    TxId = a.TxId,
                    Date = a.Date?.ConvertMiladiToShamsi() ?? "",
                    AvgPrice = a.AvgPrice,
                });
            }
        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (isLoaded)
                return;
            isLoaded = true;
            Products.Clear();
            foreach (var p in await productService.GetProducts())
                Products.Add(p);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext) { }
    }
}
