/*
 * A hub for the tax-system section. Each of its three commands sends the "TaxContent" region to a
 * different view: sell factors, tax settings or service factors. The navigation callbacks do
 * nothing, so the hub keeps no state between visits.
 */
using Velviria.Libs.Core.Helpers;
using Prism.Commands;
using Prism.Regions;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class TaxManagementViewModel : ViewModelBase, INavigationAware
{
    private readonly IRegionManager regionManager;
    public override bool IsRepeat => false;
    public DelegateCommand SellFactorsCommand { get; set; }
    public DelegateCommand TaxSettingsCommand { get; set; }
    public DelegateCommand ServiceFactorsCommand { get; set; }

    public TaxManagementViewModel(IRegionManager regionManager)
    {
        this.regionManager = regionManager;
        Title = "سامانه مودیان";
        // None of the commands has a CanExecute predicate, so all three stay enabled.
        SellFactorsCommand = new DelegateCommand(SellFactors);
        TaxSettingsCommand = new DelegateCommand(TaxSettings);
        ServiceFactorsCommand = new DelegateCommand(ServiceFactors);
    }

    private void ServiceFactors()
    {
        regionManager.RequestNavigate("TaxContent", "TaxServiceFactorsView");
    }
    private void TaxSettings()
    {
        regionManager.RequestNavigate("TaxContent", "TaxSettingsView");
    }

    private void SellFactors()
    {

        regionManager.RequestNavigate("TaxContent", "TaxSellFactorsView");
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Returning true lets Prism reuse this instance instead of creating a new one on each
    /// navigation.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }
}
