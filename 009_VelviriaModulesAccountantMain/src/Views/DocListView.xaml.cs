/*
 * Pages a document list through a Syncfusion data pager in on-demand mode. When the view model
 * raises "RefreshFactors", the page count is rebuilt from the total document count and the first
 * page is loaded. A page change fetches that page's slice into the shared result field, and
 * on-demand loading hands whatever result holds to the pager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Velviria.Models.Dtos;
using Velviria.Modules.Accountant.Data.Models;
using Velviria.Modules.Accountant.Main.ViewModels;
using Prism.Ioc;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Converter;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for DocListView.xaml
    /// </summary>
    public partial class DocListView : UserControl
    {
        private DocListViewModel viewModel;
        private IEnumerable<DocListDto> result;

        public DocListView()
        {
            InitializeComponent();
            viewModel = this.DataContext as DocListViewModel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void LoadInitData()
        {
            var count = viewModel.GetDocsCount();

            // For example, 45 documents with a page size of 20 give 2.25, rounded up to 3 pages. A
            // count of 20 or fewer, including 0, falls to the else branch and gives one page.
            if (count > pager.PageSize)
            {
                var _pageCount = Math.Ceiling((decimal)count / pager.PageSize);
                pager.PageCount = (int)_pageCount;
            }
            else
            {
                pager.PageCount = 1;
            }

            pager.PageIndex = 0; //add after change page count
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RefreshFactors")
            {
                LoadInitData();

                var res = viewModel.GetDocs(0, pager.PageSize);
                if (res != null && res.Any())
                {
                    pager.LoadDynamicItems(0, res);
                    pager.MoveToFirstPage();
                }
                else
                {
                    // With no documents, the pager is given an empty source so it shows no rows
                    // instead of the previous list.
                    pager.Source = Enumerable.Empty<DocDto>();
                    pager.MoveToFirstPage();
                }
            }
        }

        private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            // result stays null until the first page change, so on-demand requests before then
            // load nothing.
            if (result != null)
            {
                pager.LoadDynamicItems(e.StartIndex, result);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            container.Focus();
        }

        private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            // The start index is the page index times the page size; page 2 with a page size of 20
            // requests 20 documents starting at 40.
            result = viewModel.GetDocs(e.NewPageIndex * pager.PageSize, pager.PageSize);
            pager.MoveToPage(e.NewPageIndex);
        }
    }
}
