/*
 * Shows documents in a pager that loads one page at a time. A refresh sets the page count from the
 * total document count and loads the first PageSize rows. A page change fetches that page's rows
 * into the result field, and the on-demand loading handler then passes those rows to the pager.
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
    public partial class ArgonDocListView : UserControl
    {
        private ArgonDocListViewModel viewModel;
        IEnumerable<DocDto> result;
        public ArgonDocListView()
        {
            InitializeComponent();

            // Requires the XAML DataContext to be an ArgonDocListViewModel; otherwise the next
            // line throws.
            viewModel = DataContext as ArgonDocListViewModel;
            viewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
        }

        #region Init
        private void LoadInitData()
        {
            int num = viewModel.GetDocsCount();
            if (num > pager.PageSize)
            {
                // Rounds up: 101 documents with PageSize 50 give the ceiling of 2.02, which is 3
                // pages. A count of PageSize or fewer gives 1.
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
            if (e.PropertyName == nameof(ArgonDocListViewModel.RefreshFactors))
            {
                LoadInitData();
                IEnumerable<DocDto> result = viewModel.GetDocs(0, pager.PageSize);
                pager.LoadDynamicItems(0, result);
                pager.MoveToFirstPage();
            }
        }
        private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            if (result != null)
            {
                pager.LoadDynamicItems(e.StartIndex, result);
            }
        }

        private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            // The offset is the page index times PageSize, so index 3 with PageSize 50 starts at
            // row 150. The field is filled before MoveToPage, and the loading handler reads only
            // this field.
            result = viewModel.GetDocs(
                e.NewPageIndex * pager.PageSize,
                pager.PageSize);
            pager.MoveToPage(e.NewPageIndex);
        }
        #endregion
    }
}
