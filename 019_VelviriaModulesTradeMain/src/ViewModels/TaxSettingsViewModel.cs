using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;

namespace Velviria.Modules.Trade.Main.ViewModels;

// "TaxSettingsView" of the tax hub: the private key that sending and status checks read (TaxKeys).
internal class TaxSettingsViewModel : ViewModelBase, INavigationAware
{
    private readonly IDialogService dialogService;

    private string privateKey;
    public string PrivateKey
    {
        get => privateKey;
        set => SetProperty(ref privateKey, value);
    }

    public DelegateCommand SaveCommand { get; }

    public TaxSettingsViewModel(IDialogService dialogService)
    {
        this.dialogService = dialogService;
        Title = "تنظیمات سامانه مودیان";
        SaveCommand = new DelegateCommand(Save);
    }

    private void Save()
    {
        if (string.IsNullOrWhiteSpace(PrivateKey))
        {
            dialogService.ShowMessageDialog("هشدار", "کلید خصوصی را وارد کنید");
            return;
        }
        TaxKeys.SetPrivateKey(PrivateKey.Trim());
        dialogService.ShowMessageDialog("پیام", "تنظیمات ذخیره شد");
    }

    public override bool IsRepeat => false;
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public void OnNavigatedFrom(NavigationContext navigationContext) { }
    public void OnNavigatedTo(NavigationContext navigationContext) => PrivateKey = TaxKeys.GetPrivateKey();
}
