using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Accountant.Main.Views;

// Keeps a view model's list (e.g. SelectedGroups) equal to the items a multi-select ListBox has
// selected, both ways: items the view model adds (an edited item's groups) are selected too; and
// equal to the rows a grid has selected (e.g. SelectedDocs).
public static class SelectedItemsSync
{
    public static readonly DependencyProperty ItemsProperty = DependencyProperty.RegisterAttached(
        "Items", typeof(IList), typeof(SelectedItemsSync), new PropertyMetadata(null, OnItemsChanged));

    public static IList GetItems(DependencyObject d) => (IList)d.GetValue(ItemsProperty);
    public static void SetItems(DependencyObject d, IList value) => d.SetValue(ItemsProperty, value);

    private static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue != null || e.NewValue is not IList target)
            return;
        if (d is SfDataGrid grid)
        {
            grid.SelectedItems.CollectionChanged += (s, a) =>
            {
                if (a.Action == NotifyCollectionChangedAction.Reset) { target.Clear(); return; }
                foreach (var item in a.OldItems ?? new object[0]) target.Remove(item);
                foreach (var item in a.NewItems ?? new object[0]) if (!target.Contains(item)) target.Add(item);
            };
            return;
        }
        if (d is not ListBox listBox)
            return;
        foreach (var item in target) listBox.SelectedItems.Add(item);
        listBox.SelectionChanged += (s, a) =>
        {
            foreach (var item in a.RemovedItems) target.Remove(item);
            foreach (var item in a.AddedItems) if (!target.Contains(item)) target.Add(item);
        };
        if (target is INotifyCollectionChanged notify)
            notify.CollectionChanged += (s, a) =>
            {
                if (a.Action == NotifyCollectionChangedAction.Reset) { listBox.UnselectAll(); return; }
                foreach (var item in a.NewItems ?? new object[0]) if (!listBox.SelectedItems.Contains(item)) listBox.SelectedItems.Add(item);
                foreach (var item in a.OldItems ?? new object[0]) if (listBox.SelectedItems.Contains(item)) listBox.SelectedItems.Remove(item);
            };
    }
}
