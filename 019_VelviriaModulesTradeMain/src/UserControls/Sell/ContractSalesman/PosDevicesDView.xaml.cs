/*
 * Code-behind for a WPF user control that creates a PosDevicesDViewModel from the three services
 * it is given and sets it as the DataContext, so the XAML bindings resolve against that view
 * model.
 */
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Modules.Trade.Main.ViewModels;
using System.Windows.Controls;

namespace Velviria.Modules.Trade.Main.UserControls.Sell.ContractSalesman;

/// <summary>
/// Interaction logic for PosDevicesDView.xaml
/// </summary>
public partial class PosDevicesDView : UserControl
{
    public PosDevicesDView(ISellService sellService,
                           Prism.Services.Dialogs.IDialogService dialogService,
                           Velviria.Libs.Data.Shared.Services.Account.Contracts.ISharedAccountService accountService)
    {
        InitializeComponent();

        // The view model is created here rather than resolved elsewhere, so each instance of the
        // control gets its own separate form state and device lists.
        DataContext = new PosDevicesDViewModel(sellService, dialogService, accountService);
    }
}
