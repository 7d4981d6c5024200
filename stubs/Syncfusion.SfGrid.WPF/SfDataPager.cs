// Stand-in for the Syncfusion WPF data pager (not served here): keeps page size, count and index, hands the grid the current page and raises the paging events.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Controls.DataPager
{
    public class SfDataPager : Control
    {
        public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register(nameof(PageSize), typeof(int), typeof(SfDataPager),
            new PropertyMetadata(10, (d, e) => ((SfDataPager)d).OnSourceChanged()));
        public static readonly DependencyProperty PageCountProperty = DependencyProperty.Register(nameof(PageCount), typeof(int), typeof(SfDataPager), new PropertyMetadata(0));
        public static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register(nameof(PageIndex), typeof(int), typeof(SfDataPager),
            new PropertyMetadata(-1, (d, e) => ((SfDataPager)d).OnPageIndexChanged((int)e.OldValue, (int)e.NewValue)));
        public static readonly DependencyProperty UseOnDemandPagingProperty = DependencyProperty.Register(nameof(UseOnDemandPaging), typeof(bool), typeof(SfDataPager), new PropertyMetadata(false));
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Source), typeof(IEnumerable), typeof(SfDataPager),
            new PropertyMetadata(null, (d, e) => ((SfDataPager)d).OnSourceChanged()));
        private static readonly DependencyPropertyKey PagedSourcePropertyKey = DependencyProperty.RegisterReadOnly(nameof(PagedSource), typeof(IEnumerable), typeof(SfDataPager), new PropertyMetadata(null));
        public static readonly DependencyProperty PagedSourceProperty = PagedSourcePropertyKey.DependencyProperty;

        private readonly Dictionary<int, List<object>> loadedPages = new();

        public int PageSize { get => (int)GetValue(PageSizeProperty); set => SetValue(PageSizeProperty, value); }
        public int PageCount { get => (int)GetValue(PageCountProperty); set => SetValue(PageCountProperty, value); }
        public int PageIndex { get => (int)GetValue(PageIndexProperty); set => SetValue(PageIndexProperty, value); }
        public bool UseOnDemandPaging { get => (bool)GetValue(UseOnDemandPagingProperty); set => SetValue(UseOnDemandPagingProperty, value); }
        public IEnumerable Source { get => (IEnumerable)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public IEnumerable PagedSource { get => (IEnumerable)GetValue(PagedSourceProperty); private set => SetValue(PagedSourcePropertyKey, value); }

        public event PageIndexChangedEventHandler PageIndexChanged;
        public event OnDemandLoadingEventHandler OnDemandLoading;

        // Items fetched for the page starting at startIndex; the current page shows them.
        public void LoadDynamicItems(int startIndex, IEnumerable items)
        {
            var list = items?.Cast<object>().ToList() ?? new List<object>();
            loadedPages[startIndex] = list;
            if (startIndex == Math.Max(PageIndex, 0) * PageSize) PagedSource = list;
        }

        public bool MoveToFirstPage() => MoveToPage(0);

        public bool MoveToPage(int pageIndex)
        {
            if (pageIndex < 0 || (PageCount > 0 && pageIndex >= PageCount)) return false;
            PageIndex = pageIndex;
            return true;
        }

        // PageIndexChanged comes first, so a handler that fetches the page there has it ready when
        // OnDemandLoading asks for it.
        private void OnPageIndexChanged(int oldIndex, int newIndex)
        {
            if (newIndex < 0) return;
            PageIndexChanged?.Invoke(this, new PageIndexChangedEventArgs(oldIndex, newIndex));
            if (PageIndex != newIndex) return;
            var start = newIndex * PageSize;
            if (UseOnDemandPaging)
            {
                if (loadedPages.TryGetValue(start, out var page)) PagedSource = page;
                OnDemandLoading?.Invoke(this, new OnDemandLoadingEventArgs(start, PageSize));
            }
            else
                ShowSourcePage();
        }

        // A Source given directly is paged here; with on-demand paging it still replaces what is shown.
        private void OnSourceChanged()
        {
            if (Source == null) return;
            loadedPages.Clear();
            if (!UseOnDemandPaging)
            {
                var count = Source.Cast<object>().Count();
                PageCount = Math.Max(1, (int)Math.Ceiling(count / (double)Math.Max(PageSize, 1)));
                if (PageIndex < 0 || PageIndex >= PageCount) PageIndex = 0;
            }
            ShowSourcePage();
        }

        private void ShowSourcePage() =>
            PagedSource = Source?.Cast<object>().Skip(Math.Max(PageIndex, 0) * PageSize).Take(PageSize).ToList();
    }

    public class PageIndexChangedEventArgs : EventArgs
    {
        public PageIndexChangedEventArgs(int oldPageIndex, int newPageIndex) { OldPageIndex = oldPageIndex; NewPageIndex = newPageIndex; }
        public int OldPageIndex { get; }
        public int NewPageIndex { get; }
    }

    public class OnDemandLoadingEventArgs : EventArgs
    {
        public OnDemandLoadingEventArgs(int startIndex, int pageSize) { StartIndex = startIndex; PageSize = pageSize; }
        public int StartIndex { get; }
        public int PageSize { get; }
    }

    public delegate void PageIndexChangedEventHandler(object sender, PageIndexChangedEventArgs e);
    public delegate void OnDemandLoadingEventHandler(object sender, OnDemandLoadingEventArgs e);
}
