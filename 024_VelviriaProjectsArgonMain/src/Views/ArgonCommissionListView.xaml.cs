/*
 * Lists commissions with server-side paging. Each page the pager requests is fetched from the view
 * model by 1-based page number, and the reply also sets the page count. A refresh turns on
 * on-demand paging and returns to the first page.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Velviria.Projects.Argon.Main.ViewModels;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Models.Dtos;
using Syncfusion.UI.Xaml.Controls.DataPager;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class ArgonCommissionListView : UserControl
    {
        private ArgonCommissionListViewModel viewModel;

        public ArgonCommissionListView()
        {
            InitializeComponent();

            viewModel = DataContext as ArgonCommissionListViewModel;
            viewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
        }


        #region Events Handlers
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ArgonCommissionListViewModel.RefreshFactors))
            {
                pager.UseOnDemandPaging = true;
                pager.MoveToFirstPage();
            }
        }

        private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            var currentPageIndex = e.StartIndex;
            var currentPageSize = e.PageSize;

            // StartIndex is a row offset, so it is turned into a 1-based page number. StartIndex
            // 40 with PageSize 20 gives 40 / 20 = 2, plus 1, which is page 3.
            var pageNumber = System.Convert.ToInt32(currentPageIndex / currentPageSize) + 1;

            var result = viewModel.GetCommissions(pageNumber, currentPageSize);

            if (result != null)
            {
                // The page count is taken from each reply, so it follows the current total. A null
                // reply leaves both the rows and the count unchanged.
                pager.PageCount = result.TotalPages;
                pager.LoadDynamicItems(e.StartIndex, result.Items);
            }
        }

        private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            pager.MoveToPage(e.NewPageIndex);
        }
        #endregion
    }
}
