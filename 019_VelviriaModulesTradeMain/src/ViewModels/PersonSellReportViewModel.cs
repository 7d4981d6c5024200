/*
 * Builds sales charts for one person or a person group over a date range. OnNavigatedTo fills the
 * person and group pickers once. Filter then fetches the sales rows into allSells and fills the
 * date, running-average, warehouse and top-category series. Chart selection commands later drill
 * down from those same stored rows into child categories and products, so Filter must have run
 * before any drill-down. IsRiali picks the measure for every series, summing FinalPrice when true
 * and Quantity otherwise.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    /// <summary>
    /// Keeps the last fetched sales rows so chart drill-downs can regroup them in memory without
    /// calling the service again.
    /// </summary>
    class PersonSellReportViewModel : ViewModelBase, INavigationAware
    {
        private readonly IDialogService dialogService;
        private readonly ISharedFloatService floatService;
        private readonly ISellService sellService;
        /// <summary>
        /// Set on the first navigation so the pickers are loaded only once, however many times the
        /// view is shown.
        /// </summary>
        private bool isLoaded = false;
        private string unit;
        private IEnumerable<FloatItemGroupDto> allItemGroups;
        /// <summary>
        /// Replaced on each Filter run; the drill-down handlers always read the rows of the latest
        /// filter.
        /// </summary>
        private IEnumerable<SellReportDto> allSells;

        public string Unit { get => unit; set => SetProperty(ref unit, value); }
        public object FactorReason { get; set; }
        public FloatItems Person { get; set; }
        public FloatGroups PersonGroup { get; set; }
        public bool IsRiali { get; set; }
        /// <summary>
        /// Defaults to the start of the ConstValues.SaleMali range; Filter parses it with
        /// PersianDateTime.
        /// </summary>
        public string FromDate { get; set; } = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
        public string EndDate { get; set; } = DateTime.Now.ToShortDateString();
        public ObservableCollection<FloatGroups> PersonGroups { get; set; } = new ObservableCollection<FloatGroups>();
        public ObservableCollection<FloatItems> Persons { get; set; } = new ObservableCollection<FloatItems>();
        public ObservableCollection<object> DateReport { get; set; } = new ObservableCollection<object>();
        public ObservableCollection<object> DateAverageSells { get; set; } = new ObservableCollection<object>();
        public ObservableCollection<object> WarehouseReport { get; set; } = new ObservableCollection<object>();
        public ObservableCollection<object> CatReport { get; set; } = new ObservableCollection<object>();
        public ObservableCollection<object> ChildCatReport { get; set; } = new ObservableCollection<object>();
        public ObservableCollection<object> ProductCatReport { get; set; } = new ObservableCollection<object>();
        public ObservableCollection<object> FactorReasons { get; set; } = new ObservableCollection<object>();
        public DelegateCommand<object> DateReportSelectedCommand { get; set; }
        public DelegateCommand FilterCommand { get; set; }
        public DelegateCommand<object> ParentCatSelectedCommand { get; set; }
        public DelegateCommand<object> ChildCatSelectedCommand { get; set; }

        public PersonSellReportViewModel(IDialogService dialogService, ISharedFloatService floatService, ISellService sellService)
        {

            Title = "گزارش فروش شخص";
            FilterCommand = new DelegateCommand(Filter);
            DateReportSelectedCommand = new DelegateCommand<object>(DateReportSelected);
            // The first entry has a null Id, which Filter passes on as the factor reason for the
            // "all factors" choice.
            FactorReasons.Add(new { FactorReason = "همه فاکتور ها", Id = (FactorReasons?)null });
            // One entry per FactorReasons value, each shown by its description and carrying the
            // value itself as Id.
            FactorReasons.AddRange(Enum.GetValues(typeof(FactorReasons)).Cast<FactorReasons>().Select(a => new { FactorReason = a.GetDescription(), Id = a }));
            ParentCatSelectedCommand = new DelegateCommand<object>(ParentCatSelected);
            ChildCatSelectedCommand = new DelegateCommand<object>(ChildCatSelected);
            this.dialogService = dialogService;
            this.floatService = floatService;
            this.sellService = sellService;
        }



        /// <summary>
        /// Lists the products of the clicked child category, largest first, using the measure
        /// chosen by IsRiali.
        /// </summary>
        private void ChildCatSelected(object obj)
        {
            if (obj is Syncfusion.UI.Xaml.Charts.ChartSelectionChangedEventArgs a)
            {
                ProductCatReport.Clear();
                // Round-tripping the point through JSON gives a dynamic object, so its Key can be
                // read without knowing the chart's data type.
                var json = JsonConvert.SerializeObject(a.NewPointInfo);
                dynamic b = JsonConvert.DeserializeObject(json);
                // A null point yields nothing, so the product chart is left empty after the Clear
                // above.
                if (b != null)
                    if (IsRiali)
                        ProductCatReport.AddRange(allSells.Where(a => a.ProductCatName == b.Key.ToString()).GroupBy(a => a.ProductName).Select(a => new { Key = a.Key, Value = a.Sum(x => x.FinalPrice) }).OrderByDescending(a => a.Value));
                    else
                        ProductCatReport.AddRange(allSells.Where(a => a.ProductCatName == b.Key.ToString()).GroupBy(a => a.ProductName).Select(a => new { Key = a.Key, Value = a.Sum(x => x.Quantity) }).OrderByDescending(a => a.Value));
            }
        }

        /// <summary>
        /// Regroups the stored rows of the clicked top category by child category, largest first.
        /// </summary>
        private void ParentCatSelected(object obj)
        {
            if (obj is Syncfusion.UI.Xaml.Charts.ChartSelectionChangedEventArgs a)
            {
                // The product chart is cleared as well, because it belonged to the child category
                // of the previous selection.
                ChildCatReport.Clear();
                ProductCatReport.Clear();
                var json = JsonConvert.SerializeObject(a.NewPointInfo);
                dynamic b = JsonConvert.DeserializeObject(json);
                if (b != null)
                    if (IsRiali)
                        ChildCatReport.AddRange(allSells.Where(a => a.ProductCatParentCatName == b.Key.ToString()).GroupBy(a => a.ProductCatName).Select(a => new { Key = a.Key, Value = a.Sum(x => x.FinalPrice) }).OrderByDescending(a => a.Value));
                    else
                        ChildCatReport.AddRange(allSells.Where(a => a.ProductCatParentCatName == b.Key.ToString()).GroupBy(a => a.ProductCatName).Select(a => new { Key = a.Key, Value = a.Sum(x => x.Quantity) }).OrderByDescending(a => a.Value));
            }

        }

        private void DateReportSelected(object obj)
        {

        }

        /// <summary>
        /// Runs the report: checks the inputs, fetches the rows, clears every series, then rebuilds
        /// them all in the chosen measure.
        /// </summary>
        private async void Filter()
        {
            // Either a person or a group is enough; when both are set, both Ids go into the
            // request.
            if (Person == null && PersonGroup == null)
            {
                dialogService.ShowMessageDialog("هشدار", "شخص و گروه اشخاص انتخاب نشده است");
                return;
            }
            DateTime fromdate, untildate;
            // Any parse failure on either date shows a warning and stops before the service call.
            try
            {
                fromdate = PersianDateTime.Parse(FromDate).ToDateTime();
                untildate = PersianDateTime.Parse(EndDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ بدرستی انتخاب نشده است");
                return;
            }

            // Null Ids from the person, the group or the factor reason are passed through as null
            // in the request.
            allSells = await sellService.GetPersonSellReports(new SellFactorFindRequest()
            {
                FromDate = fromdate,
                UntilDate = untildate,
                PersonId = Person?.Id,
                FloatGroupId = PersonGroup?.Id,
                FactorReason = ((dynamic)FactorReason)?.Id
            });
            // Every series is cleared, drill-down charts included, so no chart keeps data from an
            // earlier filter.
            DateAverageSells.Clear();
            DateReport.Clear();
            WarehouseReport.Clear();
            CatReport.Clear();
            ChildCatReport.Clear();
            ProductCatReport.Clear();
            // Both branches build the same series, differing only in the unit label and the summed
            // field.
            if (IsRiali)
            {
                Unit = "ریال";
                DateReport.AddRange(allSells.GroupBy(a => a.Date)
                    .Select(a => new { Key = a.Key, Value = a.Sum(x => x.FinalPrice) }));
                // Running sum of the daily values, used for the cumulative average below.
                decimal total = default;

                // Walks the days in DateReport order; each day gets the sum up to it divided by
                // its position plus one, so daily values 10, 20, 30 give averages 10, 15, 20.
                DateReport.ToList().ForEach((dynamic a) =>
                {
                    total += a.Value;
                    // IndexOf finds the right position because GroupBy makes each Key appear only
                    // once.
                    if (DateReport.IndexOf(a) == 0)
                    {
                        DateAverageSells.Add(new { a.Key, Value = a.Value });
                    }
                    else
                    {
                        DateAverageSells.Add(new { a.Key, Value = total / (DateReport.IndexOf(a) + 1) });
                    }
                });

                // Totals per warehouse, left in grouping order.
                WarehouseReport.AddRange(allSells.GroupBy(a => a.WarehouseName)
                    .Select(a => new { Key = a.Key, Value = a.Sum(x => x.FinalPrice) }));

                // Top-level category totals, largest first; clicking one feeds ParentCatSelected.
                CatReport.AddRange(allSells.GroupBy(a => a.ProductCatParentCatName)
                    .Select(a => new { Key = a.Key, Value = a.Sum(x => x.FinalPrice) }).OrderByDescending(a => a.Value));
            }
            else
            {
                // Same steps as the branch above, with Quantity summed instead of FinalPrice.
                Unit = "عدد";
                DateReport.AddRange(allSells.GroupBy(a => a.Date)
                .Select(a => new { Key = a.Key, Value = a.Sum(x => x.Quantity) }));
                decimal total = default;

                DateReport.ToList().ForEach((dynamic a) =>
                {
                    total += a.Value;
                    if (DateReport.IndexOf(a) == 0)
                    {
                        DateAverageSells.Add(new { a.Key, Value = a.Value });
                    }
                    else
                    {
                        DateAverageSells.Add(new { a.Key, Value = total / (DateReport.IndexOf(a) + 1) });
                    }
                });

                WarehouseReport.AddRange(allSells.GroupBy(a => a.WarehouseName)
                    .Select(a => new { Key = a.Key, Value = a.Sum(x => x.Quantity) }));

                CatReport.AddRange(allSells.GroupBy(a => a.ProductCatParentCatName)
                    .Select(a => new { Key = a.Key, Value = a.Sum(x => x.Quantity) }).OrderByDescending(a => a.Value));
            }
        }

        /// <summary>
        /// Returned as false for every instance of this view model.
        /// </summary>
        public override bool IsRepeat => false;

        /// <summary>
        /// Returning true makes the region reuse this instance, which keeps the loaded pickers and
        /// the last report.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// Loads the people and their groups for the pickers on the first visit only.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (!isLoaded)
            {
                // Set before the await, so a second navigation during the load does not start
                // another one.
                isLoaded = true;
                // Asks the float service for item groups of the فروشنده float type.
                allItemGroups = await floatService.GetFloatItemGroups(Velviria.Models.Enums.Entities.FloatTypes.فروشنده);
                // Each row pairs a person with a group; Distinct keeps each group once, as defined
                // by the types' own equality, and the next line does the same for persons.
                PersonGroups.AddRange(allItemGroups.Select(a => a.FloatGroup).Distinct());
                Persons.AddRange(allItemGroups.Select(a => a.FloatItem).Distinct());
            }
        }
    }
}
