/*
 * Code-behind for the modal dashboard window. It wires itself to the view model's change signals,
 * expanding and refreshing the pivot grid when items load and closing the window on request. It
 * also relabels the chart's category axis so that each position shows a weekly date, converted
 * with ConvertMiladiToShamsi and counted from the first Saturday of the fiscal year.
 */
using Velviria.Libs.Data;
using Velviria.Modules.Accountant.Data.Models.Dashboard;
using Velviria.Modules.Accountant.Main.ViewModels;
using Velviria.Models.Helpers.Extensions;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Syncfusion.UI.Xaml.Charts;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Syncfusion.Windows.Controls.PivotGrid;
using System.Linq;

namespace Velviria.Modules.Accountant.Main.Views
{
    public partial class AccountantDashboardWindow : Window
    {
        AccountantDashboardWindowViewModel viewModel;

        public AccountantDashboardWindow()
        {
            // Any failure during setup, including a DataContext that is not the expected view
            // model, is shown in a message box. In that case the window still opens, but without
            // its event wiring.
            try
            {

                InitializeComponent();
                viewModel = DataContext as AccountantDashboardWindowViewModel;
                viewModel.PropertyChanged += ViewModel_PropertyChanged;

                pivotGrid1.Refresh();

            }
            catch (Exception ex)
            {
                MessageBox.Show("error from code behind: " + ex.Message + " \n " + ex.StackTrace);
            }
        }

        private void PivotGrid1_DataRefreshed(object sender, DataRefreshedArgs e)
        {
            var pivot = (ObservableCollection<DocArticleModel>)pivotGrid1.ItemSource;

        }
        private void PivotGrid1_QueryCursor(object sender, QueryCursorEventArgs e)
        {

        }

        private void PivotGrid1_OnDemandCalculationsCompleted(object sender, System.EventArgs e)
        {

        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "LoadedItems" signals that new data has arrived. Groups are expanded before the
            // refresh so that the pivot shows every level.
            if (e.PropertyName == "LoadedItems")
            {
                pivotGrid1.ExpandAllGroup();
                pivotGrid1.Refresh();
            }
            if (e.PropertyName == "CloseWindow")
            {
                Close();
            }
        }

        private void CategoryAxis_LabelCreated(object sender, LabelCreatedEventArgs e)
        {
            // A null fiscal-year start falls back to DateTime's default value.
            var start = ConstValues.SaleMali.From.GetValueOrDefault();
            // Since DayOfWeek.Saturday is 6, this moves forward to the first Saturday on or after
            // the start. A Wednesday start (3) moves 3 days, a Saturday start moves 0, and a
            // Sunday start (0) moves 6.
            var dif = 6 - (int)start.DayOfWeek;
            var startShamsikeDar = start.AddDays(dif);

            // Each axis position is one week. For example, position 2 becomes 14 days after that
            // first Saturday.
            var date = startShamsikeDar.AddDays(e.AxisLabel.Position * 7);
            e.AxisLabel.LabelContent = date.ConvertMiladiToShamsi();
        }
    }
}
