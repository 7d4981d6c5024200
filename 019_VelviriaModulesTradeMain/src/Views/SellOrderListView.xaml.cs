/*
 * Shows a paged list of sell records, reading one page at a time from SellOrderListViewModel. When
 * the view model raises RefreshFactors, the page count is rebuilt and the first page is loaded. A
 * page change stores that slice in the result field, and the on-demand loading handler passes it
 * to the pager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Velviria.Models.Dtos;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Main.ViewModels;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for SellOrderListView.xaml
/// </summary>
public partial class SellOrderListView : UserControl
{
    private readonly SellOrderListViewModel viewModel;
    private IEnumerable<SellListDto> result;

    public SellOrderListView()
    {
        InitializeComponent();
        Focusable = true;
        // The XAML must already have set DataContext to a SellOrderListViewModel. Otherwise the
        // cast yields null and the subscription below throws.
        this.viewModel = this.DataContext as SellOrderListViewModel;
        this.viewModel.PropertyChanged += ViewModel_PropertyChanged;
        this.Loaded += (_, _) => Keyboard.Focus(this);
    }

    private void LoadInitData()
    {
        var totalCount = viewModel.GetSellFactorsCount();
        if (totalCount > this.pager.PageSize)
        {
            // Decimal division keeps the fraction, so Ceiling rounds up. For example, 45 records
            // at page size 20 give 3 pages. Any total up to the page size, zero included, gives 1.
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
            // This local hides the result field, so the field keeps the page last fetched on a
            // page change.
            var result = viewModel.GetSellFactors(0, this.pager.PageSize);
            if (result != null && result.Any())
            {
                this.pager.LoadDynamicItems(0, result);
                this.pager.MoveToFirstPage();
            }
            else
                this.pager.Source = Enumerable.Empty<SellFactorDto>();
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
        // The offset is page index times page size, so page 2 at size 20 reads records 40 to 59.
        result = this.viewModel.GetSellFactors(e.NewPageIndex * this.pager.PageSize, this.pager.PageSize);
        this.pager.MoveToPage(e.NewPageIndex);
    }
}
