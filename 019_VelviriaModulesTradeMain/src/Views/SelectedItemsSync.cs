using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Trade.Main.Views;

// Keeps a view model's list (SelectedFactors, ChoosenProducts...) equal to the rows a grid or list box has selected.
public static class SelectedItemsSync
{
    public static readonly DependencyProperty ItemsProperty = DependencyProperty.RegisterAttached(
        "Items", typeof(IList), typeof(SelectedItemsSync), new PropertyMetadata(null, OnItemsChanged));

    public static IList GetItems(DependencyObject d) => (IList)d.GetValue(ItemsProperty);
    public static void SetItems(DependencyObject d, IList value) => d.SetValue(ItemsProperty, value);

    private static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue != null) return;
        if (d is ListBox listBox)
            listBox.SelectionChanged += (s, a) =>
            {
                var items = GetItems(listBox);
                if (items == null) return;
                foreach (var item in a.RemovedItems) items.Remove(item);
                foreach (var item in a.AddedItems) if (!items.Contains(item)) items.Add(item);
            };
        if (d is not SfDataGrid grid) return;
        grid.SelectedItems.CollectionChanged += (s, a) =>
        {
            var items = GetItems(grid);
            if (items == null) return;
            if (a.Action == NotifyCollectionChangedAction.Reset) { items.Clear(); return; }
            foreach (var item in a.OldItems ?? new object[0]) items.Remove(item);
            foreach (var item in a.NewItems ?? new object[0]) if (!items.Contains(item)) items.Add(item);
        };
    }
}
