using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Keeps a view model's list (e.g. SelectedTurns, SelectedServices) equal to the rows a
    /// multi-select ListBox or SfDataGrid has selected; clearing the list clears the selection.
    /// </summary>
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
            if (d is ListBox listBox)
            {
                listBox.SelectionChanged += (s, a) =>
                {
                    foreach (var item in a.RemovedItems) GetItems(listBox).Remove(item);
                    foreach (var item in a.AddedItems) if (!GetItems(listBox).Contains(item)) GetItems(listBox).Add(item);
                };
                if (target is INotifyCollectionChanged notify)
                    notify.CollectionChanged += (s, a) => { if (a.Action == NotifyCollectionChangedAction.Reset) listBox.UnselectAll(); };
            }
            else if (d is SfDataGrid grid)
            {
                grid.SelectedItems.CollectionChanged += (s, a) =>
                {
                    var items = GetItems(grid);
                    if (a.Action == NotifyCollectionChangedAction.Reset) { items.Clear(); return; }
                    foreach (var item in a.OldItems ?? new object[0]) items.Remove(item);
                    foreach (var item in a.NewItems ?? new object[0]) if (!items.Contains(item)) items.Add(item);
                };
            }
        }
    }
}
