/*
 * Shows a paged list of service records, reading one page at a time from
 * ServiceFactorListViewModel. RefreshFactors from the view model rebuilds the page count and loads
 * the first page. A page change stores that slice in the result field, and the on-demand loading
 * handler hands it to the pager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Modules.Trade.Main.ViewModels;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for ServiceFactorListView.xaml
/// </summary>
public partial class ServiceFactorListView : UserControl
{
    private readonly ServiceFactorListViewModel viewModel;
    private IEnumerable<ServiceFactorDto> result;

    public ServiceFactorListView()
    {
        InitializeComponent();
        Focusable = true;
        // DataContext must be a ServiceFactorListViewModel by this point, or the next line throws
        // on a null reference.
        this.viewModel = this.DataContext as ServiceFactorListViewModel;
        this.viewModel.PropertyChanged += ViewModel_PropertyChanged;
        this.Loaded += (_, _) => Keyboard.Focus(this);

    }

    private void LoadInitData()
    {
        var totalCount = this.viewModel.GetServiceFactorsCount();
        if (totalCount > this.pager.PageSize)
        {
            // The page count is rounded up. For example, 41 records at page size 20 give 3 pages,
            // and totals of zero up to the page size give 1.
            var pagecount = Math.Ceiling((decimal)totalCount / (decimal)this.pager.PageSize);
            this.pager.PageCount = (int)pagecount;
        }
        else
        {
            this.pager.PageCount = 1;
        }

        this.pager.PageIndex = 0;
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "RefreshFactors")
        {
            this.LoadInitData();
            // This local hides the result field. The first page is passed to the pager as
            // returned, with no null or empty check.
            var result = this.viewModel.GetServiceFactors(0, this.pager.PageSize);
            this.pager.LoadDynamicItems(0, result);
            this.pager.MoveToFirstPage();
        }
    }

    private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
    {
        if (this.result != null)
        {
            this.pager.LoadDynamicItems(e.StartIndex, this.result);
        }
    }

    private void datagrid_FilterChanged(object sender, GridFilterEventArgs e)
    {
    }

    private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
    {
        // The slice starts at page index times page size, so page 1 at size 20 reads records 20 to
        // 39.
        this.result = this.viewModel.GetServiceFactors(e.NewPageIndex * this.pager.PageSize, this.pager.PageSize);
        this.pager.MoveToPage(e.NewPageIndex);
    }
}
