// Stand-in for the Syncfusion WPF data grid (not served here): a plain WPF control holding items, columns, selection and the grid's events; it draws no cells.
// The events are for XAML handlers; with no cells drawn, nothing raises them.
#pragma warning disable CS0067
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.ScrollAxis;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Grid")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Controls.DataPager")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.TreeView")]
[assembly: XmlnsPrefix("http://schemas.syncfusion.com/wpf", "syncfusion")]

namespace Syncfusion.UI.Xaml.Grid
{
    public enum GridSelectionMode { None, Single, Multiple, Extended }
    public enum GridLengthUnitType { None, Auto, AutoLastColumnFill, AutoWithLastColumnFill, SizeToCells, SizeToHeader, Star }
    public enum AddNewRowPosition { None, FixedTop, Top, Bottom }

    public class SfDataGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(SfDataGrid),
            new PropertyMetadata(null, (d, e) => ((SfDataGrid)d).OnItemsSourceChanged()));
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(nameof(Columns), typeof(Columns), typeof(SfDataGrid), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(SfDataGrid),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(nameof(SelectionMode), typeof(GridSelectionMode), typeof(SfDataGrid), new PropertyMetadata(GridSelectionMode.Single));
        public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register(nameof(AutoGenerateColumns), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowFilteringProperty = DependencyProperty.Register(nameof(AllowFiltering), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false));
        public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register(nameof(AllowEditing), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false));
        public static readonly DependencyProperty ColumnSizerProperty = DependencyProperty.Register(nameof(ColumnSizer), typeof(GridLengthUnitType), typeof(SfDataGrid), new PropertyMetadata(GridLengthUnitType.None));
        public static readonly DependencyProperty AddNewRowPositionProperty = DependencyProperty.Register(nameof(AddNewRowPosition), typeof(AddNewRowPosition), typeof(SfDataGrid), new PropertyMetadata(AddNewRowPosition.None));

        public SfDataGrid()
        {
            Columns = new Columns();
            View = new CollectionViewAdv(null);
        }

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public Columns Columns { get => (Columns)GetValue(ColumnsProperty); set => SetValue(ColumnsProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        // The rows selected in Multiple/Extended mode; the grid keeps one collection for its lifetime.
        public ObservableCollection<object> SelectedItems { get; } = new();
        public GridSelectionMode SelectionMode { get => (GridSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public bool AutoGenerateColumns { get => (bool)GetValue(AutoGenerateColumnsProperty); set => SetValue(AutoGenerateColumnsProperty, value); }
        public bool AllowFiltering { get => (bool)GetValue(AllowFilteringProperty); set => SetValue(AllowFilteringProperty, value); }
        public bool AllowEditing { get => (bool)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }
        public GridLengthUnitType ColumnSizer { get => (GridLengthUnitType)GetValue(ColumnSizerProperty); set => SetValue(ColumnSizerProperty, value); }
        public AddNewRowPosition AddNewRowPosition { get => (AddNewRowPosition)GetValue(AddNewRowPositionProperty); set => SetValue(AddNewRowPositionProperty, value); }
        public ICollectionViewAdv View { get; private set; }
        public GridColumnSizer GridColumnSizer { get; } = new();
        public GridRowDragDropController RowDragDropController { get; set; }

        public event GridFilterEventHandler FilterChanged;
        public event QueryRowHeightEventHandler QueryRowHeight;
        public event RowValidatingEventHandler RowValidating;
        public event CurrentCellDropDownSelectionChangedEventHandler CurrentCellDropDownSelectionChanged;
        public event CurrentCellValueChangedEventHandler CurrentCellValueChanged;
        public event CurrentCellEndEditEventHandler CurrentCellEndEdit;
        public event GridUnBoundRowEventsHandler QueryUnBoundRow;

        // View holds the current items as records; the grid keeps no cells of its own.
        private void OnItemsSourceChanged()
        {
            View = new CollectionViewAdv(ItemsSource as IEnumerable);
        }

        // Nothing is drawn, so there is nothing to scroll.
        public void ScrollInView(RowColumnIndex rowColumnIndex) { }
    }

    public class Columns : ObservableCollection<GridColumn> { }

    public abstract class GridColumn : DependencyObject
    {
        public static readonly DependencyProperty MappingNameProperty = DependencyProperty.Register(nameof(MappingName), typeof(string), typeof(GridColumn), new PropertyMetadata(null));
        public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register(nameof(HeaderText), typeof(string), typeof(GridColumn), new PropertyMetadata(null));
        public static readonly DependencyProperty ColumnSizerProperty = DependencyProperty.Register(nameof(ColumnSizer), typeof(GridLengthUnitType), typeof(GridColumn), new PropertyMetadata(GridLengthUnitType.None));
        public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register(nameof(IsHidden), typeof(bool), typeof(GridColumn), new PropertyMetadata(false));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(nameof(Width), typeof(double), typeof(GridColumn), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register(nameof(AllowEditing), typeof(bool), typeof(GridColumn), new PropertyMetadata(false));

        public string MappingName { get => (string)GetValue(MappingNameProperty); set => SetValue(MappingNameProperty, value); }
        public string HeaderText { get => (string)GetValue(HeaderTextProperty) ?? MappingName; set => SetValue(HeaderTextProperty, value); }
        public GridLengthUnitType ColumnSizer { get => (GridLengthUnitType)GetValue(ColumnSizerProperty); set => SetValue(ColumnSizerProperty, value); }
        public bool IsHidden { get => (bool)GetValue(IsHiddenProperty); set => SetValue(IsHiddenProperty, value); }
        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        // A column may be edited on its own while the grid's AllowEditing stays false.
        public bool AllowEditing { get => (bool)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }
    }

    public class GridTextColumn : GridColumn { }
    public class GridNumericColumn : GridColumn { }
    public class GridDateTimeColumn : GridColumn { }
    public class GridCheckBoxColumn : GridColumn { }

    public class GridComboBoxColumn : GridColumn
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(GridComboBoxColumn), new PropertyMetadata(null));
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string DisplayMemberPath { get; set; }
        public string SelectedValuePath { get; set; }
    }

    public class GridTemplateColumn : GridColumn
    {
        public DataTemplate CellTemplate { get; set; }
        public DataTemplate EditTemplate { get; set; }
    }

    public class GridRowSizingOptions { }

    public class GridColumnSizer
    {
        // Heights come from measured cells; nothing is drawn here, so no height is measured.
        public bool GetAutoRowHeight(int rowIndex, GridRowSizingOptions options, out double autoHeight, bool canMeasureHeight = false)
        {
            autoHeight = double.NaN;
            return false;
        }
    }

    public class GridRowDragDropController
    {
        public event GridRowDropEventHandler Drop;
        public event GridRowDroppedEventHandler Dropped;
    }

    public class GridHandledEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class GridFilterEventArgs : EventArgs { }

    public class QueryRowHeightEventArgs : GridHandledEventArgs
    {
        public QueryRowHeightEventArgs(int rowIndex, double height) { RowIndex = rowIndex; Height = height; }
        public int RowIndex { get; }
        public double Height { get; set; }
    }

    public class RowValidatingEventArgs : EventArgs
    {
        public RowValidatingEventArgs(object rowData, int rowIndex) { RowData = rowData; RowIndex = rowIndex; }
        public object RowData { get; }
        public int RowIndex { get; }
    }

    public class CurrentCellDropDownSelectionChangedEventArgs : EventArgs
    {
        public CurrentCellDropDownSelectionChangedEventArgs(RowColumnIndex rowColumnIndex, object selectedItem)
        { RowColumnIndex = rowColumnIndex; SelectedItem = selectedItem; }
        public RowColumnIndex RowColumnIndex { get; }
        public object SelectedItem { get; }
    }

    public class CurrentCellValueChangedEventArgs : EventArgs
    {
        public CurrentCellValueChangedEventArgs(object record) { Record = record; }
        public object Record { get; }
    }

    public class CurrentCellEndEditEventArgs : EventArgs
    {
        public CurrentCellEndEditEventArgs(RowColumnIndex rowColumnIndex) { RowColumnIndex = rowColumnIndex; }
        public RowColumnIndex RowColumnIndex { get; }
    }

    // Raised for an unbound (summary) row cell; a handler sets Value and Handled.
    public class GridUnBoundRowEventsArgs : GridHandledEventArgs
    {
        public GridUnBoundRowEventsArgs(GridColumn column) { Column = column; }
        public GridColumn Column { get; }
        public object Value { get; set; }
    }

    public class GridRowDropEventArgs : EventArgs { }
    public class GridRowDroppedEventArgs : EventArgs { }

    public delegate void GridFilterEventHandler(object sender, GridFilterEventArgs e);
    public delegate void QueryRowHeightEventHandler(object sender, QueryRowHeightEventArgs e);
    public delegate void RowValidatingEventHandler(object sender, RowValidatingEventArgs e);
    public delegate void CurrentCellDropDownSelectionChangedEventHandler(object sender, CurrentCellDropDownSelectionChangedEventArgs e);
    public delegate void CurrentCellValueChangedEventHandler(object sender, CurrentCellValueChangedEventArgs e);
    public delegate void CurrentCellEndEditEventHandler(object sender, CurrentCellEndEditEventArgs e);
    public delegate void GridUnBoundRowEventsHandler(object sender, GridUnBoundRowEventsArgs e);
    public delegate void GridRowDropEventHandler(object sender, GridRowDropEventArgs e);
    public delegate void GridRowDroppedEventHandler(object sender, GridRowDroppedEventArgs e);

    public class SfMultiColumnDropDownControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(SfMultiColumnDropDownControl), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(SfMultiColumnDropDownControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(nameof(SelectedValue), typeof(object), typeof(SfMultiColumnDropDownControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(nameof(DisplayMember), typeof(string), typeof(SfMultiColumnDropDownControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register(nameof(ValueMember), typeof(string), typeof(SfMultiColumnDropDownControl), new PropertyMetadata(null));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public object SelectedValue { get => GetValue(SelectedValueProperty); set => SetValue(SelectedValueProperty, value); }
        public string DisplayMember { get => (string)GetValue(DisplayMemberProperty); set => SetValue(DisplayMemberProperty, value); }
        public string ValueMember { get => (string)GetValue(ValueMemberProperty); set => SetValue(ValueMemberProperty, value); }
        public Columns Columns { get; set; } = new();
    }
}

namespace Syncfusion.UI.Xaml.Grid.Helpers
{
    public static class GridIndexResolver
    {
        // The header is row 0; records follow from row 1.
        public static int GetLastDataRowIndex(this SfDataGrid grid) => grid.View.Records.Count;
    }
}

namespace Syncfusion.UI.Xaml.ScrollAxis
{
    public struct RowColumnIndex
    {
        public RowColumnIndex(int rowIndex, int columnIndex) { RowIndex = rowIndex; ColumnIndex = columnIndex; }
        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
    }
}

namespace Syncfusion.UI.Xaml.TreeView
{
    public class SfTreeView : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(SfTreeView), new PropertyMetadata(null));
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    }
}

namespace Syncfusion.SfDataGrid
{
    // Holds the namespace; callers import it but call nothing in it.
    public static class SfDataGridNamespaceMarker { }
}
