// Stand-in for Prism (not served here): IRegionManager and RegionManager (regions by name, RegionName attached property, navigation requests).
using System.Collections;
using System.ComponentModel;
using System.Windows;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Regions
{
    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }
        void Add(IRegion region);
        bool Remove(string regionName);
        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
        void RequestNavigate(string regionName, string source);
        void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback);
        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
        void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters);
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
        IRegionManager RegisterViewWithRegion(string regionName, string targetName);
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);
        public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);

        // A control that gets a RegionName becomes that region of the application's region manager.
        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is not string name || DesignerProperties.GetIsInDesignMode(d)) return;
            var container = ContainerLocator.Current;
            if (container != null && container.IsRegistered(typeof(IRegionManager)))
                ((IRegionManager)container.Resolve(typeof(IRegionManager))).Regions.Add(new Region(name, d));
        }

        private sealed class RegionCollection : IRegionCollection
        {
            private readonly Dictionary<string, IRegion> _regions = new();
            private readonly RegionManager _manager;
            public RegionCollection(RegionManager manager) => _manager = manager;

            public IRegion this[string regionName] => _regions.TryGetValue(regionName, out var r) ? r
                : throw new KeyNotFoundException($"Region '{regionName}' is not available.");
            public void Add(IRegion region) { _regions[region.Name] = region; _manager.Populate(region); }
            public bool Remove(string regionName) => _regions.Remove(regionName);
            public bool ContainsRegionWithName(string regionName) => _regions.ContainsKey(regionName);
            public IEnumerator<IRegion> GetEnumerator() => _regions.Values.ToList().GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        private readonly Dictionary<string, List<Func<object>>> _registeredViews = new();

        public RegionManager() => Regions = new RegionCollection(this);

        public IRegionCollection Regions { get; }

        public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null, null);
        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback) => RequestNavigate(regionName, source, navigationCallback, null);
        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters) => RequestNavigate(regionName, source, null, navigationParameters);

        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            if (Regions.ContainsRegionWithName(regionName))
                Regions[regionName].RequestNavigate(source, navigationCallback, navigationParameters);
            else
            {
                var context = new NavigationContext(new Uri(source, UriKind.RelativeOrAbsolute), navigationParameters);
                navigationCallback?.Invoke(new NavigationResult(context, new InvalidOperationException($"Region '{regionName}' is not available.")));
            }
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
            => AddRegisteredView(regionName, () => ContainerLocator.Container.Resolve(viewType));

        public IRegionManager RegisterViewWithRegion(string regionName, string targetName)
            => AddRegisteredView(regionName, () => ContainerLocator.Container.Resolve(typeof(object), targetName));

        private IRegionManager AddRegisteredView(string regionName, Func<object> create)
        {
            if (!_registeredViews.TryGetValue(regionName, out var list)) _registeredViews[regionName] = list = new();
            list.Add(create);
            if (Regions.ContainsRegionWithName(regionName)) AddView(Regions[regionName], create);
            return this;
        }

        private void Populate(IRegion region)
        {
            if (_registeredViews.TryGetValue(region.Name, out var list))
                foreach (var create in list) AddView(region, create);
        }

        private static void AddView(IRegion region, Func<object> create)
        {
            var view = create();
            ViewModelLocator.AutoWireIfNeeded(view);
            region.Add(view);
        }
    }
}
