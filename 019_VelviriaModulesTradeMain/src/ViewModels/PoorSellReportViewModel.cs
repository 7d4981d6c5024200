/*
 * Builds a net sales report per person, filtered by date range, person groups and marketer, and
 * shows it as a grid, a per-group chart and a per-person drill-down. On first navigation it loads
 * the person groups and marketers for the filters. Filter fetches rows from the sell service into
 * Result, and SetReportValues then rebuilds GroupReport from Result using the selected measure.
 * Picking a chart point fills PersonReport with that group's rows, ordered by the same measure.
 * Printing and grid summaries read Result directly, so they reflect the last filter run.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Base;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Microsoft.Win32;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Common;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Syncfusion.UI.Xaml.Charts;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels {
    internal class PoorSellReportViewModel : ViewModelBase, INavigationAware {
        #region Global Variables 
        readonly ISellService sellService;
        readonly ISharedFloatService floatService;
        readonly IDialogService dialogService;

        /// <summary>
        /// Guards OnNavigatedTo so the lookup lists load only once; because IsNavigationTarget
        /// returns true, navigation reuses this instance.
        /// </summary>
        bool isLoaded;
        /// <summary>
        /// Holds a ReportTypes value as an int, so the default 0 selects Sell.
        /// </summary>
        int reportType = 0;
        #endregion

        #region Dependant Properties
        /// <summary>
        /// GetValueOrDefault gives DateTime.MinValue when the constant is null, and
        /// ToShortDateString follows the current culture; Filter later parses this text with
        /// PersianDateTime.Parse.
        /// </summary>
        public string FromDate { get; set; } = Libs.Data.ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
        /// <summary>
        /// Filter and Print cast every item to FloatGroups. Null leaves the group filter null and
        /// prints an empty group list.
        /// </summary>
        public ObservableCollection<object> SelectedPersonGroups { get; set; }
        public string EndDate { get; set; } = Libs.Data.ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();

        public ObservableCollection<TrMarketers> Marketers { get; set; } = new();
        public TrMarketers? Marketer { get; set; }

        public ObservableCollection<FloatGroups> PersonGroups { get; set; } = new ();

        public ObservableCollection<PoorReportDto> Result { get; set; } = new ();

        public ObservableCollection<object> GroupReport { get; set; } = new ();
        public ObservableCollection<object> PersonReport { get; set; } = new ();

        /// <summary>
        /// Both column sets go to the column selector dialog, and only a Yes answer replaces
        /// ActiveColumns.
        /// </summary>
        public Columns AllColumns { get; set; }
        public Columns ActiveColumns { get; set; }
        #endregion

        #region Command 
        public DelegateCommand<object> GroupReportSelectedCommand { get; set; }
        public DelegateCommand FilterCommand { get; set; }
        public DelegateCommand<object> SetSummariesCommand { get; set; }
        public DelegateCommand<object> ReportTypeCommand { get; set; }
        public DelegateCommand PrintCommand { get; set; }
        public DelegateCommand GridSettingCommand { get; set; }
        public DelegateCommand GridExportCommand { get; set; }
        #endregion

        #region Constructor
        public PoorSellReportViewModel(
            ISellService sellService,
            ISharedFloatService floatService,
            IDialogService dialogService) {

            this.Title = "گزارش فروش خالص";

            this.sellService = sellService;
            this.floatService = floatService;
            this.dialogService = dialogService;


            this.FilterCommand = new DelegateCommand(this.Filter);
            this.PrintCommand = new DelegateCommand(this.Print);
            this.GroupReportSelectedCommand = new DelegateCommand<object>(this.GroupReportSelected);
            this.ReportTypeCommand = new DelegateCommand<object>(this.ReportType);
            this.SetSummariesCommand = new DelegateCommand<object>(this.SetSummaries);
            this.GridSettingCommand = new DelegateCommand(this.GridSetting);
            this.GridExportCommand = new DelegateCommand(this.GridExport);
        }

        /// <summary>
        /// Exporting is left to whatever handles the ExportGrid notification; no property has that
        /// name.
        /// </summary>
        private void GridExport() {
            RaisePropertyChanged("ExportGrid");
        }

        private void GridSetting() {
            var param = new DialogParameters() {
                { "title", "تفکیک کالا" },
                { "allColumns", AllColumns},
                { "activeColumns", ActiveColumns}
            };

            // Any result other than Yes keeps the current columns and raises nothing.
            this.dialogService.ShowDialog("GridColumnSelectorDView", param, r => {
                if (r.Result == ButtonResult.Yes)
                {
                    ActiveColumns = r.Parameters.GetValue<Columns>("activeColumns");
                    RaisePropertyChanged("ActiveColumnsChanged");
                }
            });
        }

        private void Print() {
            // The template path is relative and is named after the TrPoorSellReport type.
            var pathReport = $"Reports/{typeof(TrPoorSellReport).Name}.mrt";


            var report = new StiReport();
            report.Load(pathReport);

            // Variables are looked up by TrPoorSellReport member names, so the template must
            // define each of them.
            report.Dictionary.Variables[nameof(TrPoorSellReport.CurrentDate)].Value =
                DateTime.Now.ConvertMiladiToShamsi();

            report.Dictionary.Variables[nameof(TrPoorSellReport.FromDate)].Value = this.FromDate;
            report.Dictionary.Variables[nameof(TrPoorSellReport.UntilDate)].Value = this.EndDate;
            report.Dictionary.Variables[nameof(TrPoorSellReport.Marketer)].Value = this.Marketer?.Name;
            report.Dictionary.Variables[nameof(TrPoorSellReport.PersonGroups)].Value = this.SelectedPersonGroups != null ? String.Join(",",
                this.SelectedPersonGroups.Cast<FloatGroups>().Select(a => a.Name)) : "";


            // Registers a projection of Result under the name "Items", so the printout matches the
            // last filtered rows.
            report.RegBusinessObject("Items", this.Result.Select(a => new {
                a.BackOfSell,
                a.LatestFactorDateString,
                a.LatestFactorPrice,
                Person = a.Person,
                a.FloatGroup,
                a.Remain,
                a.Sell
            }));
            report.RenderWithWpf();
            report.ShowWithWpf();
        }

        /// <summary>
        /// Fills the unbound summary row for three columns with formatted totals; for example, Sell
        /// values 1200 and 3400 give "4,600". All other columns are left unhandled.
        /// </summary>
        private void SetSummaries(object obj) {
            if (obj == null)
                return;

            var arg = (GridUnBoundRowEventsArgs)obj;

            if (arg.Column.MappingName == nameof(PoorReportDto.Sell)) {
                arg.Value = $"{Result.Sum(a => a.Sell):n0}";
                arg.Handled = true;
                return;
            }

            if (arg.Column.MappingName == nameof(PoorReportDto.BackOfSell)) {
                arg.Value = $"{Result.Sum(a => a.BackOfSell):n0}";
                arg.Handled = true;
                return;
            }

            if (arg.Column.MappingName == nameof(PoorReportDto.Remain)) {
                arg.Value = $"{Result.Sum(a => a.Remain):n0}";
                arg.Handled = true;
            }
        }

        private void ReportType(object obj) {
            if (obj == null) return;

            // int.Parse throws on a non-numeric parameter. The values 0, 1 and 2 map to Sell,
            // BackOfSell and Remain.
            reportType = int.Parse(obj.ToString() ?? "0");

            SetReportValues();
        }

        private void GroupReportSelected(object obj) {
            if (obj is ChartSelectionChangedEventArgs args) {
                PersonReport.Clear();

                // Round-trips the selected point through JSON so its Key member can be read
                // dynamically, whatever its runtime type.
                dynamic dyn = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(args.NewPointInfo));

                if (dyn != null)
                    GetPersonReport(Result, dyn);
            }
        }

        private void GetPersonReport(ObservableCollection<PoorReportDto> result, dynamic dyn) {
            switch (reportType)
            {
                case (int)ReportTypes.Sell:
                    // Keeps the rows whose FloatGroup equals the point's key text and puts the
                    // largest values first, matching the chart order.
                    PersonReport.AddRange(result.Where(a => a.FloatGroup == dyn.Key.ToString())
                        .Select(a => new { Person = a.Person, Value = a.Sell }).OrderByDescending(a => a.Value));
                    break;
                case (int)ReportTypes.BackOfSell:
                    PersonReport.AddRange(result.Where(a => a.FloatGroup == dyn.Key.ToString())
                        .Select(a => new { Person = a.Person, Value = a.BackOfSell }).OrderByDescending(a => a.Value));
                    break;
                case (int)ReportTypes.Remain:
                    PersonReport.AddRange(result.Where(a => a.FloatGroup == dyn.Key.ToString())
                        .Select(a => new { Person = a.Person, Value = a.Remain }).OrderByDescending(a => a.Value));
                    break;
                // Any other report type leaves PersonReport empty.
                default:
                    return;
            }
        }

        /// <summary>
        /// Result is cleared before the await, so a failed request leaves the grid empty and the
        /// chart is rebuilt from that empty list.
        /// </summary>
        private async void Filter() {
            try {
            // A null parse result gives a null date; a null group item is sent as id 0.
            var filterInfo = new SellFactorFindRequest {
                FromDate = PersianDateTime.Parse(this.FromDate)?.ToDateTime(),
                UntilDate = PersianDateTime.Parse(this.EndDate)?.ToDateTime(),
                FloatGroups = this.SelectedPersonGroups?.Cast<FloatGroups>().Select(a => a?.Id ?? 0),
                MarketerId = this.Marketer?.Id
            };

            this.Result.Clear();

            var response = await this.sellService.GetPoorSellReport(filterInfo);
            this.Result.AddRange(response);
            this.Result.Refresh();

            SetReportValues();
            }
            catch (Exception ex) {
                // Keeps the chart in step with the grid, then reports the error to the user.
                SetReportValues();
                dialogService.ShowMessageDialog("هشدار", ex.Message);
            }
        }

        /// <summary>
        /// PersonReport is cleared because its rows belong to a point on the chart being replaced.
        /// </summary>
        private void SetReportValues() {
            GroupReport.Clear();
            PersonReport.Clear();

            GroupReport.AddRange(GetGroupReport(Result, reportType));
        }

        /// <summary>
        /// Groups rows by FloatGroup and sums the chosen measure, largest first; for example, rows
        /// A:100, A:50 and B:120 give A=150, then B=120.
        /// </summary>
        private IEnumerable<object> GetGroupReport(IEnumerable<PoorReportDto> res, int reportType) {
            switch (reportType)
            {
                case (int)ReportTypes.Sell:
                    return res.GroupBy(a => a.FloatGroup)
                        .Select(a => new { Key = a.Key, Value = a.Sum(x => x.Sell) })
                        .OrderByDescending(a => a.Value);

                case (int)ReportTypes.BackOfSell:
                    return res.GroupBy(a => a.FloatGroup)
                        .Select(a => new { Key = a.Key, Value = a.Sum(x => x.BackOfSell) })
                        .OrderByDescending(a => a.Value);

                case (int)ReportTypes.Remain:
                    return res.GroupBy(a => a.FloatGroup)
                        .Select(a => new { Key = a.Key, Value = a.Sum(x => x.Remain) })
                        .OrderByDescending(a => a.Value);
            }

            // Returned for any reportType outside the three cases.
            return null;
        }

        /// <summary>
        /// Declaration order fixes the values Sell=0, BackOfSell=1 and Remain=2, which the command
        /// parameters and reportType rely on.
        /// </summary>
        private enum ReportTypes
        {
            Sell,
            BackOfSell,
            Remain
        }
        #endregion

        #region Override Method
        public override bool IsRepeat => false;

        /// <summary>
        /// Returning true makes navigation reuse this instance, so filters and results persist
        /// between visits.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext) {
        }

        public async void OnNavigatedTo(NavigationContext navigationContext) {
            if (!isLoaded) {
                var response = await this.floatService.GetFloatItemGroups(FloatTypes.Person);
                // Distinct removes repeated groups using FloatGroups' default equality.
                this.PersonGroups.AddRange(response.Select(a => a.FloatGroup).Distinct());

                // isLoaded is set only after both lookups succeed, so an exception here lets the
                // next navigation retry, and person groups may then be added again.
                Marketers.AddRange(await sellService.GetMarketers());
                isLoaded = true;
            }
        }
        #endregion
    }
}
