// Stand-in for Prism (not served here): ViewModelLocator.AutoWireViewModel and the view -> view model type lookup.
using System.ComponentModel;
using System.Windows;
using Prism.Ioc;

namespace Prism.Mvvm
{
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> _registered = new();

        public static void Register(string viewTypeName, Type viewModelType) { lock (_registered) _registered[viewTypeName] = viewModelType; }
        public static void Register<TView, TViewModel>() => Register(typeof(TView).ToString(), typeof(TViewModel));

        // A registered mapping wins; otherwise "A.Views.XView" -> "A.ViewModels.XViewModel" (and "A.Views.XWindow" -> "A.ViewModels.XWindowViewModel") in the view's assembly.
        public static Type GetViewModelType(Type viewType)
        {
            lock (_registered)
                if (_registered.TryGetValue(viewType.ToString(), out var registered)) return registered;
            var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
            name += name.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(name);
        }

        public static void AutoWireViewModelChanged(FrameworkElement view)
        {
            var viewModelType = GetViewModelType(view.GetType());
            if (viewModelType == null) return;
            var container = ContainerLocator.Container;
            view.DataContext = container != null ? container.Resolve(viewModelType) : Activator.CreateInstance(viewModelType);
        }
    }

    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, OnAutoWireViewModelChanged));

        public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);
        public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

        private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is true && d is FrameworkElement view && !DesignerProperties.GetIsInDesignMode(view))
                ViewModelLocationProvider.AutoWireViewModelChanged(view);
        }

        // As Prism does for shells, dialogs and navigated views: wire a view model when the view has none and did not opt out.
        internal static void AutoWireIfNeeded(object view)
        {
            if (view is FrameworkElement fe && fe.DataContext == null && GetAutoWireViewModel(fe) == null)
                SetAutoWireViewModel(fe, true);
        }
    }
}
