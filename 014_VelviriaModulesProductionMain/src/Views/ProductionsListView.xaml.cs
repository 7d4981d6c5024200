/*
 * Drives on-demand paging of the production list from view-model data. A "RefreshFactors" change
 * notification recomputes the page count and loads the first page; a page change fetches that page
 * into the result field, and OnDemandLoading feeds the cached page to the pager. GetProductions
 * takes an offset and a page size.
 */
using Velviria.Models.Dtos;
using Velviria.Modules.Production.Data.Models;
using Velviria.Modules.Production.Main.ViewModels;
using Syncfusion.UI.Xaml.Controls.DataPager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace Velviria.Modules.Production.Main.Views
{
    /// <summary>
    /// Interaction logic for ProductionsListView.xaml
    /// </summary>
    public partial class ProductionsListView : UserControl
    {
        #region ---[ FAILDS ]---       
        private readonly ProductionsListViewModel viewModel;
        /// <summary>
        /// Holds the most recently fetched page; it stays null until a page is fetched, and the
        /// on-demand handler loads nothing while it is null.
        /// </summary>
        private IEnumerable<ProductionDto>? result;
        #endregion

        public ProductionsListView()
        {
            this.InitializeComponent();
            this.viewModel = this.DataContext as ProductionsListViewModel;
            this.viewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
        }


        #region ---[ Helper ]---
        private void LoadInitData()
        {
            var count = this.viewModel.GetProductionsCount();
            if (count > pager.PageSize)
            {
                // The division is done in decimal so the ceiling keeps a partial page: 45 records
                // with a page size of 20 give 2.25, which rounds up to 3 pages.
                pager.PageCount = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(count) / Convert.ToDecimal(pager.PageSize)));
            }
            else
            {
                // Counts up to one full page, zero included, still yield one page so the pager
                // always has a page to show.
                pager.PageCount = 1;
            }
            pager.PageIndex = 0;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Compared by literal name, so it must match the property name the view model raises.
            if (e.PropertyName == "RefreshFactors")
            {
                this.LoadInitData();
                var result = this.viewModel.GetProductions(0, pager.PageSize);
                if (result.Any())
                {
                    pager.LoadDynamicItems(0, result);
                    pager.MoveToFirstPage();
                }
                else
                {
                    this.result = result;
                    pager.LoadDynamicItems(0, result);
                }
            }
        }

        private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            if (this.result != null)
            {
                pager.LoadDynamicItems(e.StartIndex, this.result);
            }
        }

        private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            // Offset is page index times page size: page index 2 with a size of 20 fetches records
            // 40 to 59.
            this.result = this.viewModel.GetProductions(e.NewPageIndex * pager.PageSize, pager.PageSize);
            pager.MoveToPage(e.NewPageIndex);
        }
        #endregion

    }
}
