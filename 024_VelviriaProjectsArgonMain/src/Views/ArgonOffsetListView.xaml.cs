/*
 * Lists offsets with server-side paging. The pager's row offset becomes a 1-based page number for
 * the view model, and each reply supplies both the rows and the page count. A refresh enables
 * on-demand paging and moves back to the first page.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Velviria.Projects.Argon.Main.ViewModels;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Models.Dtos;
using Syncfusion.UI.Xaml.Controls.DataPager;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class ArgonOffsetListView : UserControl
    {
        private ArgonOffsetListViewModel viewModel;

        public ArgonOffsetListView()
        {
            InitializeComponent();

            // Requires the XAML DataContext to be an ArgonOffsetListViewModel; otherwise the next
            // line throws.
            viewModel = DataContext as ArgonOffsetListViewModel;
            viewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
        }


        #region Events Handlers
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ArgonOffsetListViewModel.RefreshFactors))
            {
                pager.UseOnDemandPaging = true;
                pager.MoveToFirstPage();
            }
        }

        private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            var currentPageIndex = e.StartIndex;
            var currentPageSize = e.PageSize;

            // StartIndex 0 with PageSize 25 is page 1, and StartIndex 50 gives 50 / 25 + 1, which
            // is page 3.
            var pageNumber = System.Convert.ToInt32(currentPageIndex / currentPageSize) + 1;

            var result = viewModel.GetOffsets(pageNumber, currentPageSize);

            if (result != null)
            {
                pager.PageCount = result.TotalPages;
                pager.LoadDynamicItems(e.StartIndex, result.Items);
            }
        }

        private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            // Only moves the pager; the rows for the new page arrive through
            // pager_OnDemandLoading.
            pager.MoveToPage(e.NewPageIndex);
        }
        #endregion
    }
}
