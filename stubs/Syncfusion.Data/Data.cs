// Stand-in for the Syncfusion data layer (not served here): the grid's record view over its items and the LINQ helpers callers import.
using System.Collections;

namespace Syncfusion.Data
{
    public class RecordEntry
    {
        public RecordEntry(object data) { Data = data; }
        public object Data { get; }
    }

    public class RecordsList : List<RecordEntry>
    {
        public RecordsList(IEnumerable<RecordEntry> records) : base(records) { }
    }

    public interface ICollectionViewAdv
    {
        IEnumerable SourceCollection { get; }
        RecordsList Records { get; }
    }

    // Records are read from the source on each call, so items added to or removed from it show at once.
    public class CollectionViewAdv : ICollectionViewAdv
    {
        public CollectionViewAdv(IEnumerable source) { SourceCollection = source ?? Array.Empty<object>(); }
        public IEnumerable SourceCollection { get; }
        public RecordsList Records => new(SourceCollection.Cast<object>().Select(item => new RecordEntry(item)));
    }
}

namespace Syncfusion.Data.Extensions
{
    public static class EnumerableExtensions
    {
        // Runs over a copy, so the action may change the source.
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source.ToList()) action(item);
        }

        // Position of the first item equal to the given one, or -1.
        public static int IndexOf<T>(this IEnumerable<T> source, T item)
        {
            int i = 0;
            foreach (var x in source)
            {
                if (EqualityComparer<T>.Default.Equals(x, item)) return i;
                i++;
            }
            return -1;
        }
    }

    public static class QueryableExtensions
    {
        public static int Count(this IQueryable source)
        {
            int n = 0;
            foreach (var _ in source) n++;
            return n;
        }
    }
}
