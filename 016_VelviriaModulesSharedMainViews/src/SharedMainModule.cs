using Prism.Ioc;
using Prism.Modularity;
using Velviria.Modules.Shared.Main.ViewModels;
using Velviria.Modules.Shared.Main.Views;

namespace Velviria.Modules.Shared.Main
{
    // Registers the shared dialogs under their view names, as the modules open them
    // (e.g. dialogService.ShowDialog("GridColumnSelectorDView", ...)).
    public class SharedMainModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
            => containerRegistry.RegisterDialog<GridColumnSelectorDView, GridColumnSelectorDViewModel>();

        public void OnInitialized(IContainerProvider containerProvider) { }
    }
}
