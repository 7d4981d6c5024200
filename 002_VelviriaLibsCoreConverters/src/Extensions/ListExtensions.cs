using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;

namespace Velviria.Libs.Core.Extensions
{
    public static class ListExtensions
    {
        // Tells the bound views to read the whole list again (a Reset change), e.g. after items were changed in place.
        public static void Refresh<T>(this ObservableCollection<T> collection)
        {
            var raise = typeof(ObservableCollection<T>).GetMethod("OnCollectionChanged", BindingFlags.Instance | BindingFlags.NonPublic,
                null, new[] { typeof(NotifyCollectionChangedEventArgs) }, null);
            raise.Invoke(collection, new object[] { new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset) });
        }

        // Puts newItem in oldItem's place (a Replace change), so the row is redrawn; with one item the row is redrawn as it is.
        public static void NotifyItemUpdated<T>(this ObservableCollection<T> collection, T oldItem, T newItem)
        {
            var index = collection.IndexOf(oldItem);
            if (index >= 0)
                collection[index] = newItem;
        }

        public static void NotifyItemUpdated<T>(this ObservableCollection<T> collection, T item) => collection.NotifyItemUpdated(item, item);

        public static void NotifyItemsUpdated<T>(this ObservableCollection<T> collection, IEnumerable<T> items, Func<T, T> update)
        {
            foreach (var item in items.ToList())
                collection.NotifyItemUpdated(item, update(item));
        }
    }
}
