/*
 * Code-behind for the document entry view. It connects the view model's row drag controller to the
 * grid and reacts to two signal property names. "addArticle" refocuses the accounts box and
 * scrolls to the last row. "RowsChanged" renumbers the articles in the order the grid shows them
 * and rebuilds the view model's list in that order. It also tells the view model whether the arrow
 * keys are moving through suggestions, and it sizes grid rows from their content.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Accountant.Data.Models.Dto;
using Velviria.Models.Dtos;
using Velviria.Modules.Accountant.Main.ViewModels;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;
using Syncfusion.UI.Xaml.ScrollAxis;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class AddDocView : UserControl
{
    AddDocViewModel viewModel;

    public AddDocView()
    {
        InitializeComponent();
        viewModel = DataContext as AddDocViewModel;
        viewModel.PropertyChanged += ViewModel_PropertyChanged;

        // The drag controller belongs to the view model. It can only be attached after
        // InitializeComponent, once the grid exists.
        datagrid.RowDragDropController = viewModel.ArticleDragController;
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // An empty or null name is how WPF signals that all properties changed. Returning here
        // also stops the Equals call below from running on null.
        if (string.IsNullOrEmpty(e.PropertyName))
        {
            return;
        }

        if (e.PropertyName == "addArticle")
        {
            Keyboard.Focus(accounts);
            datagrid.ScrollInView(new RowColumnIndex(datagrid.GetLastDataRowIndex(), 0));
        }

        // This comparison ignores case, unlike the exact match used for "addArticle".
        if (e.PropertyName.Equals("RowsChanged", System.StringComparison.OrdinalIgnoreCase))
        {
            // View.Records follows the grid's current order, including any changes from dragging
            // or sorting, so the numbering matches what the user sees.
            var records = datagrid.View.Records.Select(a => a.Data as DocArticleDto);

            var models = records.ToList();

            // Rows are numbered from 1. For example, three records become rows 1, 2 and 3.
            for (int i = 0; i < models.Count; i++)
                models[i].Article.Row = i + 1;

            // The contents are replaced rather than the collection itself, so existing bindings
            // keep the same collection instance.
            viewModel.Articles.Clear();
            viewModel.Articles.AddRange(models);
            viewModel.Articles.Refresh();

        }
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        accounts.Focus();
        Keyboard.Focus(accounts);
    }

    private void persons_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Up and Down set the flag so the view model knows the user is moving through the
        // suggestion list. Any other key clears it.
        if (e.Key == Key.Down || e.Key == Key.Up)
        {
            viewModel.IsNavigatingSuggestions = true;
            return;
        }

        viewModel.IsNavigatingSuggestions = false;
    }

    private void datagrid_QueryRowHeigt(object sender, QueryRowHeightEventArgs e)
    {
        // A height is applied only when the sizer can measure the row; otherwise the grid's
        // default height stays.
        if (datagrid.GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(), out double autoHeight))
        {
            // Heights above 30 grow by 40%, so 50 becomes 70. Anything 30 or below is set to a
            // fixed 35.
            e.Height = autoHeight > 30 ? autoHeight + (autoHeight * 0.4) : 35;
            e.Handled = true;
        }
    }
}
