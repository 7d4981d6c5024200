/*
 * Backs a dialog for registering card-reader POS devices. When the dialog opens, it loads the next
 * device UId, the existing devices and the leaf accounts. AddDevice checks the form and builds a
 * TrPosDevices from the bound fields. It then sends that entity to the sell service, appends the
 * saved result to PosDevices, and resets most of the form with a fresh UId. The PSP list is built
 * from every value of the PSPs enum, each paired with its description text.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class PosDevicesDViewModel : BindableBase, IDialogAware
{
    private readonly ISellService sellService;
    private readonly IDialogService dialogService;
    private readonly ISharedAccountService accountService;
    /// <summary>
    /// Holds the UId shown for the next device; it is fetched from the service when the dialog
    /// opens and again after every successful add.
    /// </summary>
    private int uId;
    private PSPModel psp;
    private string name, terminal, deviceSerial, deviceIdentifier, deviceIP;
    private int portNumber;
    private AccountDto account;

    public string DeviceIP { get => deviceIP; set => SetProperty(ref deviceIP, value); }
    public string DeviceIdentifier { get => deviceIdentifier; set => SetProperty(ref deviceIdentifier, value); }
    public string DeviceSerial { get => deviceSerial; set => SetProperty(ref deviceSerial, value); }
    public int PortNumber { get => portNumber; set => SetProperty(ref portNumber, value); }
    public AccountDto Account { get => account; set => SetProperty(ref account, value); }
    public ObservableCollection<PosDto> PosDevices { get; set; } = new ObservableCollection<PosDto>();
    public ObservableCollection<AccountDto> Accounts { get; set; } = new ObservableCollection<AccountDto>();
    public int UId { get => uId; set => SetProperty(ref uId, value); }
    public DelegateCommand AddDeviceCommand { get; set; }

    public PosDevicesDViewModel(ISellService sellService, IDialogService dialogService, ISharedAccountService accountService)
    {
        this.sellService = sellService;
        this.dialogService = dialogService;
        this.accountService = accountService;
        AddDeviceCommand = new DelegateCommand(AddDevice);
    }

    private async void AddDevice()
    {
        // Only Terminal and PSP are required. Name, serial, identifier, IP, port and account may
        // stay empty, zero or null. On failure a warning dialog is shown and nothing is saved.
        if (string.IsNullOrEmpty(Terminal) || PSP == null)
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات خواسته شده را وارد کنید");
            return;
        }

        var newDevice = new TrPosDevices
        {
            PSP = PSP.PSP,
            Name = Name,
            Terminal = Terminal,
            UId = UId,
            DeviceId = DeviceIdentifier,
            DeviceSerial = DeviceSerial,
            IpAddress = DeviceIP?.Replace("/", "."),
            PortNumber = PortNumber,
            ReceiveAccount = Account?.Account,
            ReceiveAccountId = Account?.Account?.Id
        };
        // The entity returned by the service, not the one built above, is the one wrapped and
        // shown in the list.
        newDevice = await sellService.AddPosDevice(newDevice);
        PosDevices.Add(new PosDto()
        {
            Device = newDevice,
        });
        // PSP is not reset, so several devices for the same provider can be entered without
        // picking it again.
        Terminal = Name = DeviceSerial = DeviceIdentifier = DeviceIP = string.Empty;
        // The next UId is fetched only after the add has completed, so it can follow the device
        // just saved.
        UId = await sellService.GetLatestPosDeviceUId();
        PortNumber = 0;
        Account = null;
    }


    #region IDialogAware Implementation
    public string Title => "مدیریت دستگاههای کارتخوان";
    /// <summary>
    /// Built once per instance; each PSPModel pairs an enum value with its description for display.
    /// </summary>
    public List<PSPModel> PSPs { get; set; } = new(((PSPs[])System.Enum.GetValues(typeof(PSPs)))
                                                   .Select(a => new PSPModel(a.GetDescription(), a)).ToList());
    public PSPModel PSP { get => psp; set => SetProperty(ref psp, value); }
    public string Name { get => name; set => SetProperty(ref name, value); }
    public string Terminal { get => terminal; set => SetProperty(ref terminal, value); }
    public event Action<IDialogResult> RequestClose;
    public bool CanCloseDialog() => true;
    public void OnDialogClosed()
    {
    }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        UId = await sellService.GetLatestPosDeviceUId();
        PosDevices.AddRange(await sellService.GetPosDevices());
        var accounts = await accountService.GetRawAccountsWithParent(true);
        // Only accounts whose Children is null or empty are offered, ordered by account code;
        // parent accounts are left out.
        Accounts.AddRange(accounts.Result.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));
    }

    /// <summary>
    /// Pairs a display name with its PSPs value; AddDevice stores only the enum value.
    /// </summary>
    public record PSPModel(string Name, PSPs PSP);
    #endregion IDialogAware Implementation
}
