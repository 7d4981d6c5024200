/*
 * Backs a dialog that lists sell returns and lets the user pick one. The list is loaded when the
 * dialog opens. Opening the selected return closes the dialog with Yes. The UId of that return's
 * sell factor is passed back under "factorUId".
 */
using Velviria.Models.Dtos;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class ShowBackOfSellsDViewModel : BindableBase, IDialogAware
    {
        private BackOfSellDto backOfSell;
        private readonly ISellService sellService;
        public BackOfSellDto BackOfSell
        {
            get { return backOfSell; }
            set { SetProperty(ref backOfSell, value); }
        }
        public DelegateCommand OpenBackOfBuyCommand { get; set; }
        public ObservableCollection<BackOfSellDto> BackOfSells { get; set; } = new();

        public ShowBackOfSellsDViewModel(ISellService sellService)
        {
            OpenBackOfBuyCommand = new DelegateCommand(OpenBackOfBuy);
            this.sellService = sellService;
        }
        /// <summary>
        /// Without a selection the command returns early and the dialog stays open.
        /// </summary>
        private void OpenBackOfBuy()
        {
            if (BackOfSell == null)
            {
                return;
            }

            // The caller loads the returned sell factor by its number.
            IDialogParameters p = new DialogParameters { { "factorUId", BackOfSell.BackOfSell.SellFactor.UId } };
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, p));
        }

        public string Title => "لیست برگشت از خرید";

        public event Action<IDialogResult>? RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }
        /// <summary>
        /// Loads returns with a default, unfiltered find request and wraps each one in a fresh dto
        /// carrying only its BackOfSell. Results are appended without clearing, so the list holds
        /// only one load because this runs once per opening.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            var backOfSells = await sellService.GetBackOfSells(new SellFactorFindRequest());
            BackOfSells.AddRange(backOfSells.Select(a => new BackOfSellDto { BackOfSell = a.BackOfSell }));
        }
    }
}
