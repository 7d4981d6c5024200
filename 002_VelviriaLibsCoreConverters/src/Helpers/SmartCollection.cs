using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Velviria.Libs.Core.Helpers
{
    // An ObservableCollection whose AddRange adds all items and then tells the views once (a Reset).
    public class SmartCollection<T> : ObservableCollection<T>
    {
        public SmartCollection() { }

        public SmartCollection(IEnumerable<T> items) : base(items) { }

        public void AddRange(IEnumerable<T> items)
        {
            if (items == null) return;
            CheckReentrancy();
            foreach (var item in items.ToList())
                Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
