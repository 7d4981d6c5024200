/*
 * Backs a dialog that shows a list of buy returns with one selectable entry. Choosing to open the
 * selection closes the dialog with a Yes result and an empty parameter set. The dialog's opening
 * and closing hooks do nothing here.
 */
using Velviria.Models.Dtos.Trade;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class ShowBackListDViewModel : BindableBase, IDialogAware
    {
        private BackOfBuyDto backOfBuy;
        private readonly IBuyService buyService;
        public BackOfBuyDto BackOfBuy
        {
            get { return backOfBuy; }
            set { SetProperty(ref backOfBuy, value); }
        }
        public DelegateCommand OpenBackOfBuyCommand { get; set; }
        public ObservableCollection<BackOfBuyDto> BackOfBuys { get; set; } = new();

        public ShowBackListDViewModel(IBuyService buyService)
        {
            OpenBackOfBuyCommand = new DelegateCommand(OpenBackOfBuy);
            this.buyService = buyService;
        }

        /// <summary>
        /// Does nothing while no return is selected, so the dialog stays open.
        /// </summary>
        private void OpenBackOfBuy()
        {
            if (BackOfBuy == null)
            {
                return;
            }

            IDialogParameters p = new DialogParameters();
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, p));
        }

        public string Title => "لیست برگشت از خرید";

        /// <summary>
        /// Prism subscribes to this event; raising it closes the dialog and hands the result to the
        /// caller's callback.
        /// </summary>
        public event Action<IDialogResult>? RequestClose;

        /// <summary>
        /// The dialog may always be closed, whatever the selection.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }
        public async void OnDialogOpened(IDialogParameters parameters)
        {
        }
    }
}
