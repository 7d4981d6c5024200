using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Syncfusion.UI.Xaml.Grid;
using Velviria.Modules.Exchequer.ViewModels;

namespace Velviria.Modules.Exchequer.Views
{
    // Pages the receipts on demand: the view model's "RefreshFactors" signal reloads from the first
    // page; each page is fetched from the view model by offset.
    public partial class ReceiveListView : UserControl
    {
        private readonly ReceiveListViewModel viewModel;
        private IEnumerable page;

        public ReceiveListView()
        {
            InitializeComponent();
            viewModel = DataContext as ReceiveListViewModel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            Loaded += (_, _) => { if (page == null) viewModel.RefreshCommand.Execute(); };
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "RefreshFactors") return;
            var total = viewModel.GetReceivesCount();
            pager.PageCount = Math.Max(1, (int)Math.Ceiling((decimal)total / pager.PageSize));
            page = viewModel.GetReceives(0, pager.PageSize);
            pager.LoadDynamicItems(0, page);
            pager.MoveToFirstPage();
        }

        private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e) =>
            page = viewModel.GetReceives(e.NewPageIndex * pager.PageSize, pager.PageSize);

        private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            if (page != null) pager.LoadDynamicItems(e.StartIndex, page);
        }

        private void datagrid_QueryUnBoundRow(object sender, GridUnBoundRowEventsArgs e) => viewModel.SetSummariesCommand.Execute(e);
    }
}
