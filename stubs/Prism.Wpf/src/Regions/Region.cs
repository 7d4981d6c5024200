// Stand-in for Prism (not served here): IRegion and Region, a named list of views shown in a host control, with navigation.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Regions
{
    public interface IRegion
    {
        string Name { get; }
        IEnumerable<object> Views { get; }
        IEnumerable<object> ActiveViews { get; }
        void Add(object view);
        void Add(object view, string viewName);
        void Remove(object view);
        void Activate(object view);
        void Deactivate(object view);
        object GetView(string viewName);
        void RequestNavigate(string source, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters);
    }

    // The host decides how views show: a ContentControl shows the one active view, a Selector (e.g. a TabControl)
    // holds every view as an item and shows the active one selected, another ItemsControl shows all of them.
    public class Region : IRegion
    {
        private readonly List<object> _views = new();
        private readonly List<object> _active = new();
        private readonly Dictionary<object, string> _names = new();
        private readonly DependencyObject _host;

        public Region(string name, DependencyObject host = null)
        {
            Name = name;
            _host = host;
            if (host is Selector selector)
                selector.SelectionChanged += (s, e) =>
                {
                    if (e.OriginalSource != selector) return;
                    foreach (var v in e.RemovedItems) _active.Remove(v);
                    foreach (var v in e.AddedItems) if (_views.Contains(v) && !_active.Contains(v)) _active.Add(v);
                };
        }

        public string Name { get; }
        public IEnumerable<object> Views => _views.ToList();
        public IEnumerable<object> ActiveViews => _active.ToList();

        public void Add(object view) => Add(view, null);

        public void Add(object view, string viewName)
        {
            if (viewName != null && _names.ContainsValue(viewName))
                throw new InvalidOperationException($"Region '{Name}' already has a view named '{viewName}'.");
            _views.Add(view);
            if (viewName != null) _names[view] = viewName;
            if (_host is ItemsControl items)
            {
                items.Items.Add(view);
                if (_host is not Selector) _active.Add(view);
            }
            else if (_host is ContentControl && _active.Count == 0)
                Activate(view);
        }

        public void Remove(object view)
        {
            if (!_views.Remove(view)) throw new ArgumentException($"The view is not in region '{Name}'.", nameof(view));
            _active.Remove(view);
            _names.Remove(view);
            if (_host is ItemsControl items) items.Items.Remove(view);
            else if (_host is ContentControl content && content.Content == view) content.Content = null;
        }

        public void Activate(object view)
        {
            if (!_views.Contains(view)) throw new ArgumentException($"The view is not in region '{Name}'.", nameof(view));
            if (_host is ItemsControl and not Selector)
            {
                if (!_active.Contains(view)) _active.Add(view);
                return;
            }
            _active.Clear();
            _active.Add(view);
            if (_host is Selector selector) selector.SelectedItem = view;
            else if (_host is ContentControl content) content.Content = view;
        }

        public void Deactivate(object view)
        {
            _active.Remove(view);
            if (_host is Selector selector && selector.SelectedItem == view) selector.SelectedItem = null;
            else if (_host is ContentControl content && content.Content == view) content.Content = null;
        }

        public object GetView(string viewName) => _names.FirstOrDefault(kv => kv.Value == viewName).Key;

        public void RequestNavigate(string source, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            var context = new NavigationContext(new Uri(source, UriKind.RelativeOrAbsolute), navigationParameters);
            var previous = ActiveViews.ToList();
            var confirmers = previous.SelectMany(v => new[] { v, (v as FrameworkElement)?.DataContext }).OfType<IConfirmNavigationRequest>().Distinct().ToList();
            Confirm(confirmers, 0, context, canNavigate =>
            {
                if (!canNavigate) { navigationCallback?.Invoke(new NavigationResult(context, false)); return; }
                try
                {
                    var view = FindTarget(source, context);
                    if (view == null)
                    {
                        view = ContainerLocator.Container.Resolve(typeof(object), source);
                        ViewModelLocator.AutoWireIfNeeded(view);
                        Add(view);
                    }
                    foreach (var v in previous) Notify(v, n => n.OnNavigatedFrom(context));
                    Activate(view);
                    Notify(view, n => n.OnNavigatedTo(context));
                    navigationCallback?.Invoke(new NavigationResult(context, true));
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine($"Navigation to '{source}' in region '{Name}' failed: {e}");
                    navigationCallback?.Invoke(new NavigationResult(context, e));
                }
            });
        }

        private static void Confirm(List<IConfirmNavigationRequest> confirmers, int index, NavigationContext context, Action<bool> done)
        {
            if (index == confirmers.Count) { done(true); return; }
            confirmers[index].ConfirmNavigationRequest(context, ok => { if (ok) Confirm(confirmers, index + 1, context, done); else done(false); });
        }

        // An existing view of the requested name (its type name, or the type registered for the name) that agrees to be the target.
        private object FindTarget(string source, NavigationContext context)
        {
            var registered = (ContainerLocator.Current as ContainerExtension)?.GetRegistrationType(typeof(object), source);
            foreach (var view in _views)
            {
                var type = view.GetType();
                if (type.Name != source && type.FullName != source && type != registered) continue;
                if (view is INavigationAware aware && !aware.IsNavigationTarget(context)) continue;
                if (view is FrameworkElement fe && fe.DataContext is INavigationAware vm && !ReferenceEquals(vm, view) && !vm.IsNavigationTarget(context)) continue;
                return view;
            }
            return null;
        }

        private static void Notify(object view, Action<INavigationAware> action)
        {
            if (view is INavigationAware aware) action(aware);
            if (view is FrameworkElement fe && fe.DataContext is INavigationAware vm && !ReferenceEquals(vm, view)) action(vm);
        }
    }
}
