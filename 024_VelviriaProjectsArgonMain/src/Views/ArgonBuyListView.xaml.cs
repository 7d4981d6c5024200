/*
 * Shows buy invoices in a pager that fetches one page at a time from the view model. A refresh
 * notification recomputes the page count from the total and loads the first page. A page change
 * fetches that page's rows into the result field, and the on-demand loading handler hands the
 * field's rows to the pager.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velviria.Projects.Argon.Main.ViewModels;
using Velviria.Models.Dtos;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class ArgonBuyListView : UserControl
    {
        private ArgonBuyListViewModel viewModel;
        IEnumerable<BuyFactorDto> result;

        public ArgonBuyListView()
        {
            InitializeComponent();

            // The view model comes from the DataContext that the XAML sets during
            // InitializeComponent. It must be an ArgonBuyListViewModel, or the subscription on the
            // next line throws.
            viewModel = DataContext as ArgonBuyListViewModel;
            viewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);

            Focusable = true;
            Loaded += (s, e) => { Keyboard.Focus(this); };
        }

        #region Init
        private void LoadInitData()
        {
            int num = viewModel.GetBuyFactorsCount();
            if (num > pager.PageSize)
            {
                // The page count rounds up: 45 rows with PageSize 20 give the ceiling of 2.25,
                // which is 3 pages. A total of PageSize or fewer, including zero, takes the else
                // branch and yields 1.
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
            if (e.PropertyName == nameof(ArgonBuyListViewModel.RefreshFactors))
            {
                LoadInitData();
                IEnumerable<BuyFactorDto> result = viewModel.GetBuyFactors(0, pager.PageSize);
                // When the first page is empty, it is still loaded so that no old rows remain
                // displayed.
                if (result.Any())
                {
                    pager.LoadDynamicItems(0, result);
                    pager.MoveToFirstPage();
                }
                else
                {
                    pager.LoadDynamicItems(0, result);
                }
            }
        }
        private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            // The arguments are a row offset and a count, so page index 2 with PageSize 20 asks
            // for 20 rows starting at row 40. The field is set before MoveToPage, and
            // pager_OnDemandLoading only ever reads this field.
            result = viewModel.GetBuyFactors(
                e.NewPageIndex * pager.PageSize,
                pager.PageSize);
            pager.MoveToPage(e.NewPageIndex);
        }

        private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            if (result != null)
            {
                pager.LoadDynamicItems(e.StartIndex, result);
            }
        }
        #endregion
    }
}
