using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Velviria.Projects.Argon.Main.ViewModels;
using Velviria.Projects.Argon.Data.Models;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Projects.Argon.Main.Views
{
    // Paged like the buy list: the view model's RefreshFactors signal counts the factors and loads
    // the first page; a page change fetches that page; the summary row asks the view model.
    public partial class ArgonSellFactorListView : UserControl
    {
        private readonly ArgonSellFactorListViewModel viewModel;
        private IEnumerable<ArgonSellFactorDto> result;

        public ArgonSellFactorListView()
        {
            InitializeComponent();
            viewModel = DataContext as ArgonSellFactorListViewModel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void LoadInitData()
        {
            int num = viewModel.GetSellFactorsCount();
            pager.PageCount = num > pager.PageSize ? (int)System.Math.Ceiling((decimal)num / pager.PageSize) : 1;
            pager.PageIndex = 0;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ArgonSellFactorListViewModel.RefreshFactors))
            {
                LoadInitData();
                var first = viewModel.GetSellFactors(0, pager.PageSize);
                if (first.Any())
                {
                    pager.LoadDynamicItems(0, first);
                    pager.MoveToFirstPage();
                }
                else
                    pager.LoadDynamicItems(0, first);
            }
        }

        private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            result = viewModel.GetSellFactors(e.NewPageIndex * pager.PageSize, pager.PageSize);
            pager.MoveToPage(e.NewPageIndex);
        }

        private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            if (result != null)
                pager.LoadDynamicItems(e.StartIndex, result);
        }

        private void datagrid_QueryUnBoundRow(object sender, GridUnBoundRowEventsArgs e) => viewModel.SetSummariesCommand.Execute(e);
    }
}
