/*
 * Shows receipts in a pager that the view model fills one page at a time. A refresh computes the
 * page count from the receipt total and loads the first PageSize rows. A page change stores that
 * page's rows in the result field before moving the pager. The on-demand loading handler loads
 * whatever that field holds at the requested start index.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Velviria.Projects.Argon.Main.ViewModels;
using Velviria.Models.Dtos;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class ArgonReceiveListView : UserControl
    {
        private ArgonReceiveListViewModel viewModel;
        IEnumerable<ReceiveDto> result;
        public ArgonReceiveListView()
        {
            InitializeComponent();

            viewModel = DataContext as ArgonReceiveListViewModel;
            viewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
        }

        #region Init
        private void LoadInitData()
        {
            int num = viewModel.GetReceivesCount();
            if (num > pager.PageSize)
            {
                // Rounds up: 61 receipts with PageSize 30 give the ceiling of 2.03, which is 3
                // pages. A total of 30 or fewer gives 1.
                decimal pages = System.Math.Ceiling(((decimal)num / (decimal)pager.PageSize));
                pager.PageCount = (int)pages;
            }
            else
            {
                pager.PageCount = 1;
            }
            pager.PageIndex = 0;
        }
        #endregion

        #region Events Handlers
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ArgonReceiveListViewModel.RefreshFactors))
            {
                LoadInitData();
                IEnumerable<ReceiveDto> result = viewModel.GetReceives(0, pager.PageSize);
                pager.LoadDynamicItems(0, result);
                pager.MoveToFirstPage();
            }
        }

        private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            // The field stays null until the first page change, so any request before then loads
            // nothing here.
            if (result != null)
            {
                pager.LoadDynamicItems(e.StartIndex, result);
            }
        }
        private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            result = viewModel.GetReceives(
                e.NewPageIndex * pager.PageSize,
                pager.PageSize);
            pager.MoveToPage(e.NewPageIndex);
        }
        #endregion
    }
}
