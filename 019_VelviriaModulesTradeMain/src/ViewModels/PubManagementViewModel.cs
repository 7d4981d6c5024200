/*
 * Serves as a shell screen whose two commands swap the content of the "PubContent" region between
 * the settings view and the sell-factors view by view name. Accepting every navigation request
 * lets Prism reuse one instance of it.
 */
using Velviria.Libs.Core.Helpers;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class PubManagementViewModel : ViewModelBase, INavigationAware
    {
        private readonly IRegionManager regionManager;

        public DelegateCommand PubSettingsCommand { get; set; }
        public DelegateCommand SellFactorsCommand { get; set; }
        public PubManagementViewModel(IRegionManager regionManager)
        {
            Title = "سامانه جامع تجارت";
            this.regionManager = regionManager;
            PubSettingsCommand = new DelegateCommand(PubSettings);
            SellFactorsCommand = new DelegateCommand(SellFactors);
        }

        private void SellFactors()
        {
            // Prism resolves the view registered as "PubSellFactorsView" and shows it in the
            // "PubContent" region.
            regionManager.RequestNavigate("PubContent", "PubSellFactorsView");
        }

        private void PubSettings()
        {
            regionManager.RequestNavigate("PubContent", "PubSettingsView");
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so navigating here again reuses the same instance.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            
        }
    }
}
