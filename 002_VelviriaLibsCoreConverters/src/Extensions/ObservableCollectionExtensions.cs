using System.Collections.ObjectModel;

namespace Velviria
{
    // AddRange on the screens' ObservableCollections. It sits in the root namespace because its callers
    // span every module and import no common namespace besides it (many import no Velviria namespace at all).
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            if (items == null) return;
            foreach (var item in items.ToList())
                collection.Add(item);
        }
    }
}
