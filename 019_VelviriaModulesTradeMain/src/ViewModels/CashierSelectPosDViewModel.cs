/*
 * Prism dialog view model for picking a default POS device. On opening it fills PosDevices from
 * the sell service. SubmitCommand receives the chosen entry and closes the dialog with Yes,
 * passing that entry's Device value under "pos".
 */
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos.Trade;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class CashierSelectPosDViewModel : BindableBase, IDialogAware
    {
        private readonly ISellService sellService;

        public DelegateCommand<PosDto?> SubmitCommand { get; set; }
        public ObservableCollection<PosDto?> PosDevices { get; set; } = new ObservableCollection<PosDto?>();

        public CashierSelectPosDViewModel(ISellService sellService)
        {
            this.sellService = sellService;
            SubmitCommand = new(SelectPos);
        }

        private void SelectPos(PosDto? pos)
        {
            // With a null argument (nothing selected), the command does nothing and the dialog
            // stays open.
            if (pos is null) return;

            var parameters = new DialogParameters();
            // Only the Device value goes back to the caller, not the whole PosDto.
            parameters.Add("pos", pos.Device);
            RequestClose.Invoke((new DialogResult(ButtonResult.Yes, parameters)));
        }

        public string Title { get; } = "انتخاب دستگاه پوز پیش فرض";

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
            // Because this is async void, the list fills only after the service call completes, so
            // it starts empty when the dialog shows.
            PosDevices.AddRange(await sellService.GetPosDevices());
        }
    }
}
