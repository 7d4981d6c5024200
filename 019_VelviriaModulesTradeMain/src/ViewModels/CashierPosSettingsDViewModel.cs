/*
 * Prism dialog view model for attaching a POS device to one of three slots. On opening it loads
 * the sell service's devices into PosDevices, copying only each device's Device value into a new
 * CashierPosDto. On submit it closes with Yes and returns the first filled slot's device under
 * "pos" and that slot's number under "port".
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos.Trade;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class CashierPosSettingsDViewModel : BindableBase, IDialogAware
    {
        private CashierPosDto? posDevice1;
        private CashierPosDto? posDevice2;
        private CashierPosDto? posDevice3;
        private readonly ISellService sellService;

        public CashierPosDto? PosDevice1
        {
            get => posDevice1;
            set => SetProperty(ref posDevice1, value);
        }

        public CashierPosDto? PosDevice2
        {
            get => posDevice2;
            set => SetProperty(ref posDevice2, value);
        }

        public CashierPosDto? PosDevice3
        {
            get => posDevice3;
            set => SetProperty(ref posDevice3, value);
        }

        public DelegateCommand SubmitCommand { get; set; }

        public ObservableCollection<CashierPosDto?> PosDevices { get; set; } = new ObservableCollection<CashierPosDto?>();

        public CashierPosSettingsDViewModel(ISellService sellService)
        {
            SubmitCommand = new(Submit);
            this.sellService = sellService;
        }

        private void Submit()
        {
            // Slots are checked in order 1, 2, 3, so the lowest filled slot wins. For example,
            // with only PosDevice2 and PosDevice3 set, pos is PosDevice2. If no slot is set, pos
            // is null.
            var pos = PosDevice1 ?? PosDevice2 ?? PosDevice3;
            var parameters = new DialogParameters();
            parameters.Add("pos", pos);
            // GetPort checks the slots in the same order as the chain above, so "port" always
            // matches the slot that supplied "pos": 2 in the example above, or 0 when no slot is
            // set.
            parameters.Add("port", GetPort());
            RequestClose.Invoke(new DialogResult(ButtonResult.Yes, parameters));
        }

        private int GetPort()
        {
            if (PosDevice1 is not null) return 1;
            if (PosDevice2 is not null) return 2;
            if (PosDevice3 is not null) return 3;
            return 0;
        }
        public string Title { get; } = "اتصال دستگاه پوز به پوزبان";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            
        }

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            // Because this is async void, the list fills only after GetPosDevices completes. Each
            // result is projected into a new CashierPosDto carrying just its Device.
            PosDevices.AddRange((await sellService.GetPosDevices()).Select(_ => new CashierPosDto { Device = _.Device }));
        }
    }
}
