using System;
using System.Collections.ObjectModel;
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Exchequer.Main.ViewModels
{
    // Lists the cheques a payment issued ("payment", a PaymentDto) for printing; "isOrder" opens it
    // as a payment order. The chosen cheque goes to the print preview dialog.
    class CheckPrintDViewModel : BindableBase, IDialogAware
    {
        private readonly IExchequerService exchequerService;
        private readonly IDialogService dialogService;
        private bool isOrder;
        private ChequeDto cheque;

        public ObservableCollection<ChequeDto> Cheques { get; } = new();
        public ChequeDto Cheque { get => cheque; set => SetProperty(ref cheque, value); }
        public DelegateCommand PreviewCommand { get; }

        public CheckPrintDViewModel(IExchequerService exchequerService, IDialogService dialogService)
        {
            this.exchequerService = exchequerService;
            this.dialogService = dialogService;
            PreviewCommand = new DelegateCommand(() =>
            {
                if (Cheque != null)
                    dialogService.ShowDialog("CheckPreviewDView", new DialogParameters { { "cheque", Cheque } }, null);
            });
        }

        public string Title => isOrder ? "دستور پرداخت" : "چاپ چک";
        public event Action<IDialogResult> RequestClose;
        public bool CanCloseDialog() => true;
        public void OnDialogClosed() { }

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            isOrder = parameters.ContainsKey("isOrder");
            var payment = parameters.GetValue<PaymentDto>("payment");
            if (payment?.Payment != null)
                Cheques.AddRange(await exchequerService.GetCheques(payment.Payment.Id));
        }
    }
}
