// Stand-in for Prism (not served here): RegisterForNavigation and RegisterDialog, which register a view under a name (and its view model).
using Prism.Mvvm;

namespace Prism.Ioc
{
    public static class PrismWpfRegistrationExtensions
    {
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null)
            => containerRegistry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null)
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            containerRegistry.RegisterForNavigation<TView>(name);
        }

        public static void RegisterDialog<TView>(this IContainerRegistry containerRegistry, string name = null)
            => containerRegistry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null)
            where TViewModel : Prism.Services.Dialogs.IDialogAware
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            containerRegistry.RegisterDialog<TView>(name);
        }
    }
}
