/*
 * Builds a profit and loss report for products, first totalled by product group and then broken
 * down per product and per day for the chosen group. Each navigation to the view loads the root
 * groups and the product list. Choosing main groups fills the child groups and products, and
 * choosing child groups narrows the products. Filter checks the selection and the Persian dates,
 * then fetches articles and average prices and asks the product service for per-product rows. It
 * sums those rows into GroupResults. Selecting a GroupResult, or toggling ShowZeroProducts,
 * refills Results and the daily chart from that data, so Filter has to run first.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Base;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Common;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class PLProductsViewModel : ViewModelBase, INavigationAware
    {
        IEnumerable<TrCats>? allCats;
        /// <summary>
        /// Product list loaded in OnNavigatedTo; the selection handlers, Filter and the chart all
        /// dereference it, so it must be loaded before any of them run.
        /// </summary>
        IEnumerable<TrProducts>? products;
        /// <summary>
        /// Per-product rows from the last Filter, covering every requested group; FillProducts
        /// picks the selected group's rows out of it.
        /// </summary>
        IEnumerable<PLProductDto>? allResults;
        private readonly IProductService productService;
        private readonly IDialogService dialogService;
        private readonly IAvgPriceService avgPriceService;
        private PLGroupDto? groupResult;
        private PLProductDto? result;
        private bool showZeroProducts;
        /// <summary>
        /// Articles dated on or after the From day, grouped so that each inner list holds one
        /// product's rows.
        /// </summary>
        IEnumerable<List<ProductAvgPriceDto>>? articles;
        IEnumerable<DiscountDto>? discounts;
        /// <summary>
        /// Product id to date to average price; after Filter, each non-positive entry holds the
        /// last positive price seen before it in date order.
        /// </summary>
        Dictionary<int, Dictionary<DateTime, decimal>>? avgPrices;
        IEnumerable<TrCats>? everyCats;
        /// <summary>
        /// Raw articles without the date cut; this unfiltered set is what GetProductAverages
        /// receives.
        /// </summary>
        IEnumerable<ProductAvgPriceDto>? arts;

        /// <summary>
        /// Column sets passed to and returned from the column selector dialog; the view applies
        /// them.
        /// </summary>
        public Columns? AllCatColumns { get; set; }
        public Columns? ActiveCatColumns { get; set; }
        public Columns? AllProductColumns { get; set; }
        public Columns? ActiveProductColumns { get; set; }

        public bool ShowZeroProducts
        {
            get => showZeroProducts;
            set => SetProperty(ref showZeroProducts, value);
        }
        public PLProductDto? Result
        {
            get => result;
            set => SetProperty(ref result, value);
        }
        public PLGroupDto? GroupResult
        {
            get => groupResult;
            set => SetProperty(ref groupResult, value);
        }

        public DelegateCommand FilterCommand { get; set; }
        public DelegateCommand GridCatSettingCommand { get; set; }
        public DelegateCommand GridCatExportCommand { get; set; }
        public DelegateCommand GridProductSettingCommand { get; set; }
        public DelegateCommand GridProductExportCommand { get; set; }
        /// <summary>
        /// Persian-calendar date texts parsed in Filter; the defaults use GetValueOrDefault on
        /// ConstValues.SaleMali's From and Until.
        /// </summary>
        public string FromDate { get; set; } = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
        public string EndDate { get; set; } = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();
        public ObservableCollection<TrCats> MainCats { get; set; } = new ObservableCollection<TrCats>();
        public ObservableCollection<TrCats> ChildCats { get; set; } = new ObservableCollection<TrCats>();
        public ObservableCollection<TrProducts> Products { get; set; } = new ObservableCollection<TrProducts>();
        /// <summary>
        /// Selections are held as object and cast in Filter and the handlers, so they must contain
        /// only TrCats or TrProducts.
        /// </summary>
        public ObservableCollection<object> SelectedMainCats { get; set; } = new ObservableCollection<object>();
        public ObservableCollection<object> SelectedChildCats { get; set; } = new ObservableCollection<object>();
        public ObservableCollection<object> SelectedProducts { get; set; } = new ObservableCollection<object>();
        public ObservableCollection<PLGroupDto> GroupResults { get; set; } = new ObservableCollection<PLGroupDto>();
        public ObservableCollection<PLProductDto> Results { get; set; } = new ObservableCollection<PLProductDto>();
        public ObservableCollection<ChartModel> CatDateReport { get; set; } = new ObservableCollection<ChartModel>();
        public PLProductsViewModel(IProductService productService, IDialogService dialogService,
            IAvgPriceService avgPriceService)
        {
            this.productService = productService;
            this.dialogService = dialogService;
            this.avgPriceService = avgPriceService;
            Title = "گزارش سود و زیان کالا";
            // Main-group selection changes cascade into ChildCats and Products, and child-group
            // selection changes cascade into Products.
            SelectedMainCats.CollectionChanged += SelectedMainCats_CollectionChanged;
            SelectedChildCats.CollectionChanged += SelectedChildCats_CollectionChanged;
            FilterCommand = new DelegateCommand(Filter);
            GridCatSettingCommand = new DelegateCommand(GridCatSetting);
            GridCatExportCommand = new DelegateCommand(GridCatExport);
            GridProductSettingCommand = new DelegateCommand(GridProductSetting);
            GridProductExportCommand = new DelegateCommand(GridProductExport);
            // The view model listens to its own notifications so that a new GroupResult or
            // ShowZeroProducts value refreshes the detail grid and chart.
            PropertyChanged += PLProductsViewModel_PropertyChanged;
        }

        private void GridProductSetting()
        {
            var parameters = new DialogParameters()
            {
                { "title", "لیست سود و زیان کالا"},
                {"allColumns", AllProductColumns! },
                {"activeColumns", ActiveProductColumns! }
            };

            // Only a Yes result (the selector's confirm) replaces the active columns; the raised name tells the view to
            // reapply them.
            dialogService.ShowDialog("GridColumnSelectorDView", parameters, r =>
             {
                 if (r.Result == ButtonResult.Yes)
                 {
                     ActiveProductColumns = r.Parameters.GetValue<Columns>("activeColumns");
                     RaisePropertyChanged("ActiveProductColumnsChanged");
                 }
             });
        }

        private void GridProductExport()
        {
            // No property has this name; the raised name is a signal for the view to export its
            // grid.
            RaisePropertyChanged("ExportProductGrid");
        }

        private void GridCatExport()
        {
            RaisePropertyChanged("ExportCatGrid");
        }

        private void GridCatSetting()
        {
            var parameters = new DialogParameters()
            {
                { "title", "لیست گروههای سود و زیان کالا"},
                {"allColumns", AllCatColumns! },
                {"activeColumns", ActiveCatColumns! }
            };

            // Same exchange as the product grid: a Yes result replaces ActiveCatColumns and raises
            // a signal name for the view.
            dialogService.ShowDialog("GridColumnSelectorDView", parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    ActiveCatColumns = r.Parameters.GetValue<Columns>("activeColumns");
                    RaisePropertyChanged("ActiveCatColumnsChanged");
                }
            });
        }

        private void PLProductsViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Setting GroupResult to null leaves the current Results and chart in place.
            if ((e.PropertyName == "GroupResult" || e.PropertyName == "ShowZeroProducts") &&
                GroupResult != null)
            {
                // Both collections are cleared first so that the previous group's rows and points
                // do not accumulate.
                Results.Clear();
                CatDateReport.Clear();
                var items = FillProducts(ShowZeroProducts);
                Results.AddRange(items);
                CatDateReport.AddRange(DrawCatChart(GroupResult.CatId));
            }
        }

        /// <summary>
        /// Gives one point per calendar day: sell revenue minus sell discounts minus returns plus
        /// buy discounts minus cost. For example, selling 2 at 100 gives 200; with a sell discount
        /// of 10, a return of 1 at 100, a buy discount of 5 and cost of 2×60=120, the day's value
        /// is 200−10−100+5−120=−25.
        /// </summary>
        private IEnumerable<ChartModel> DrawCatChart(int catId)
        {
            var points = new List<ChartModel>();
            var prs = products!.Where(x => x.CatId == catId);
            // Keeps the per-product article lists whose first row belongs to a product of this
            // group, flattens them, and regroups the rows by day.
            var list = articles!.Where(a => prs.Any(x => x.Id == a.FirstOrDefault()?.ProductId))
                .SelectMany(x => x).GroupBy(a => a.Date.GetValueOrDefault().Date).Select(x => x.ToList());
            foreach (var item in list)
            {
                var sells = item.Where(a => a.TransactionType == TransactionTypes.Sell);
                var sellTotal = sells.Sum(x => x.Quantity * x.AvgPrice);
                var sellDiscount = sells.Sum(x => x.Discount);
                var buyDiscount = item.Where(a => a.TransactionType == TransactionTypes.Buy).Sum(x => x.Discount);
                var backOfSellTotal = item.Where(a => a.TransactionType == TransactionTypes.BackOfSell).Sum(x => x.Quantity *
                    x.AvgPrice);
                // Cost uses the average price nearest each sale's date, not the article's own
                // AvgPrice.
                var costTotal = 0m;
                foreach (var sell in sells)
                {
                    var price = GetAvgPrice(sell.ProductId, sell.Date.GetValueOrDefault());
                    costTotal += sell.Quantity * price;
                }
                points.Add(new ChartModel(item.First().Date!.GetValueOrDefault().ConvertMiladiToShamsi(),
                    sellTotal - sellDiscount - backOfSellTotal + buyDiscount - costTotal));
            }

            // Points are sorted by the key text.
            return points.OrderBy(a => a.Key);
        }

        /// <summary>
        /// Picks the stored date nearest to the given date by absolute tick distance; a tie goes to
        /// the first match in the dictionary's enumeration. For example, with prices on the 1st and
        /// the 10th, a sale on the 4th takes the 1st (3 days against 6). An unknown product id
        /// throws, and so does an empty inner dictionary.
        /// </summary>
        private decimal GetAvgPrice(int productId, DateTime date)
        {
            var nearestDiff = avgPrices![productId].Select(a => a.Key).Min(d => Math.Abs((d - date).Ticks));
            var nearest = avgPrices![productId].Select(a => a.Key).Where(d => Math.Abs((d - date).Ticks) == nearestDiff).First();
            return avgPrices![productId][nearest];
        }

        private IEnumerable<PLProductDto> FillProducts(bool showZeroProducts)
        {
            var ps = allResults!.Where(a => a.CatId == GroupResult!.CatId);
            // The zero filter checks four totals; TotalSellDiscount alone does not keep a row. The
            // query is deferred and runs when AddRange enumerates it.
            if (!showZeroProducts) ps = ps.Where(a => a.TotalSellPrice > 0 || a.TotalBackOfSell > 0 || a.TotalAvgPrice > 0 || a.TotalBuyDiscount > 0);
            return ps;
        }

        /// <summary>
        /// Product ids come from selected products first, then from selected child groups, then
        /// from main groups; only the first non-empty selection is used.
        /// </summary>
        private async void Filter()
        {
            if ((SelectedMainCats == null || SelectedMainCats.Count == 0) && (SelectedChildCats == null || SelectedChildCats.Count == 0) &&
               (SelectedProducts == null || SelectedProducts.Count == 0))
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ کالا یا گروهی انتخاب نشده است");
                return;
            }
            DateTime from, until;
            try
            {

                // Any parse failure on either date shows one warning and stops.
                from = PersianDateTime.Parse(FromDate).ToDateTime();
                until = PersianDateTime.Parse(EndDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ بدرستی انتخاب نشده است");
                return;
            }
            var productIds = new List<int>();
            if (SelectedProducts != null && SelectedProducts.Any())
                productIds.AddRange(SelectedProducts.Cast<TrProducts>().Select(a => a.Id));
            else if (SelectedChildCats != null && SelectedChildCats.Any())
                productIds.AddRange(products!.Where(a => SelectedChildCats!.Cast<TrCats>()
                .Any(x => a.CatId == x.Id || a.Cat!.ParentCatId == x.Id)).Select(a => a.Id));
            else if (SelectedMainCats != null && SelectedMainCats.Any())
                productIds.AddRange(products!.Where(a => SelectedMainCats!.Cast<TrCats>()
                .Any(x => a.CatId == x.Id || a.Cat!.ParentCatId == x.Id)).Select(a => a.Id));
            var request = new PLFindRequest
            {
                ProductIds = productIds,
                From = from,
                Until = until
            };
            // All groups are reloaded on each Filter and passed to GetProductPls.
            everyCats = productService.GetCats().ToList();
            arts = await productService.GetRawAvgArticles(request);
            var all = arts.Where(a => a.Date.GetValueOrDefault() >= request.From.GetValueOrDefault().Date);
            articles = all.GroupBy(a => new { a.ProductId }).Select(x => x.ToList());
            avgPrices = await avgPriceService.GetProductAverages(new AvgPriceRequest
            {
                EndDate = request.Until,
                ProductIds = request.ProductIds
            }, arts);
            // Fills non-positive prices forward per product. The check uses the absolute value,
            // but positive and negative prices are stored unchanged. For example, [0, 50, 0, −40,
            // 0] becomes [0, 50, 50, −40, 40], and leading zeros stay 0.
            foreach (var item in avgPrices.Keys)
            {
                var lastPrice = 0m;
                var prices = avgPrices![item];
                foreach (var date in prices.Keys.OrderBy(a => a.Date))
                {
                    var price = Math.Abs(prices[date]);
                    if (price > 0) lastPrice = price;
                    else prices[date] = lastPrice;
                }
                avgPrices[item] = prices;
            }
            allResults = await productService.GetProductPls(request, everyCats!, products!, articles, avgPrices);
            GroupResults.Clear();
            // Rows are summed per CatId and CatName, and Row numbers start at 1 in grouping order.
            GroupResults.AddRange(allResults.GroupBy(a => new { a.CatId, a.CatName })
                .Select((a, i) => new PLGroupDto
                {
                    CatId = a.Key.CatId,
                    CatName = a.Key.CatName,
                    TotalAvgPrice = a.Any() ? a.Sum(x => x.TotalAvgPrice) : 0,
                    TotalBackOfSell = a.Any() ? a.Sum(x => x.TotalBackOfSell) : 0,
                    TotalBuyDiscount = a.Any() ? a.Sum(x => x.TotalBuyDiscount) : 0,
                    TotalSellDiscount = a.Any() ? a.Sum(x => x.TotalSellDiscount) : 0,
                    TotalSellPrice = a.Any() ? a.Sum(x => x.TotalSellPrice) : 0,
                    Row = i + 1,
                }));
        }

        /// <summary>
        /// Rebuilds Products from the selected child groups alone; clearing the child selection
        /// empties Products instead of going back to the main groups' products.
        /// </summary>
        private void SelectedChildCats_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            Products.Clear();
            var products = new List<TrProducts>();
            foreach (TrCats cat in SelectedChildCats.Cast<TrCats>())
                products.AddRange(this.products!.Where(a => a.CatId == cat.Id || a.Cat!.ParentCatId == cat.Id));

            // Distinct drops a product that was matched by more than one selected child group.
            Products.AddRange(products.Distinct());
        }

        /// <summary>
        /// Clears and refills ChildCats and Products for every selected main group; products are
        /// not deduplicated here.
        /// </summary>
        private void SelectedMainCats_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            ChildCats.Clear();
            Products.Clear();
            foreach (TrCats parent in SelectedMainCats.Cast<TrCats>())
            {
                ChildCats.AddRange(parent.Children!);
                Products.AddRange(products!.Where(a => a.CatId == parent.Id || a.Cat!.ParentCatId == parent.Id));
            }
        }

        public override bool IsRepeat => false;

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for each navigation to the view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Loads root groups and the product list each time the view is shown; only root groups
        /// that have children are offered, and they replace the earlier contents of MainCats.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            allCats = productService.GetRootCats();
            products = await productService.GetSimpleProducts();
            MainCats.Clear();
            MainCats.AddRange(allCats.Where(a => a.Children != null && a.Children.Count > 0));
        }

        /// <summary>
        /// Key is the day converted to Shamsi text, and Value is that day's profit from
        /// DrawCatChart.
        /// </summary>
        public record ChartModel(string Key, decimal Value);
    }
}
