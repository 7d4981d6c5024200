/*
 * Shows customers in a grid fed page by page through a data pager, fetching each page from the
 * view model's GetPersons. A view model refresh sends the pager back to page one, and on first
 * load the page is fetched here directly. Pages are loaded either by the pager's on-demand request
 * or by a page index change. A shared flag stops both from fetching the same page. Rows are
 * auto-sized with extra room for taller content.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Projects.Elevator.Main.ViewModels;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Syncfusion.UI.Xaml.Grid;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Projects.Elevator.Main.Views
{
    /// <summary>
    /// Interaction logic for ElCustomerListView.xaml
    /// </summary>
    public partial class ElCustomerListView : UserControl
    {
        /// <summary>
        /// Taken from the DataContext once in the constructor and reused by every handler.
        /// </summary>
        private ElCustomerListViewModel viewModel;
        /// <summary>
        /// Set after an on-demand load so that the page change which follows does not fetch the
        /// same page again.
        /// </summary>
        private bool paginationHandled;

        public ElCustomerListView()
        {
            InitializeComponent();

            // The DataContext must already be an ElCustomerListViewModel once the markup is
            // loaded; otherwise the subscription below throws.
            viewModel = this.DataContext as ElCustomerListViewModel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ElCustomerListViewModel.RefreshFactors))
            {
                // While the view model is locked, a refresh leaves the pager where it is.
                if (viewModel.IsLock) return;

                pager.MoveToFirstPage();

                if (!viewModel.NewDataRetrieved)
                {
                    //First, if we are loading Listview data for the firs time row count pagination won't be needing to correct itself.
                    //That is why we call the method at that point
                    pager.PageIndex = 0;

                    // A null result is swapped for an empty sequence, so the pager is still given
                    // a page and shows no rows instead of stale ones.
                    var persons = viewModel.GetPersons(0, pager.PageSize);
                    if (persons != null)
                        pager.LoadDynamicItems(0, persons);
                    else
                        pager.LoadDynamicItems(0, Enumerable.Empty<FloatPersons>());

                    pager.MoveToFirstPage();
                }
            }
        }

        private void Datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            if (datagrid.GridColumnSizer.GetAutoRowHeight(e.RowIndex,
                      new GridRowSizingOptions(),
                      out double result, false))
            {
                // Same sizing rule as the other lists: a measured 40 becomes 56, and anything up
                // to 30 becomes 35.
                e.Height = result > 30 ? result + (result * 0.4) : 35;

                e.Handled = true;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            if (!paginationHandled)
            {
                // Page indexes start at zero, so page 2 with a page size of 20 starts at item 40.
                var startIndex = e.NewPageIndex * pager.PageSize;
                var persons = viewModel.GetPersons(startIndex, pager.PageSize);

                if (persons != null)
                    pager.LoadDynamicItems(startIndex, persons);
                else
                    pager.LoadDynamicItems(startIndex, Enumerable.Empty<FloatPersons>());
            }
            // Cleared on every page change, so the skip only covers the one change right after an
            // on-demand load.
            paginationHandled = false;
        }

        private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            // Requests that arrive before the control is loaded are ignored and the flag stays
            // unset.
            if (this.IsLoaded)
            {
                var persons = viewModel.GetPersons(e.StartIndex, e.PageSize);

                if (persons != null)
                    pager.LoadDynamicItems(e.StartIndex, persons);
                else
                    pager.LoadDynamicItems(e.StartIndex, Enumerable.Empty<FloatPersons>());

                paginationHandled = true;
            }
        }
    }
}
