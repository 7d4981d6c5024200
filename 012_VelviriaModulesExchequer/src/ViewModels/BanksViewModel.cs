/*
 * Keeps the list of bank records for a navigable view. The list is filled once from the exchequer
 * service on the first navigation. Entries are added or replaced when the shared "AddBankDView"
 * dialog closes with a Yes result carrying a "bank" parameter. Adding opens that dialog with no
 * parameters. Editing passes the selected Bank and an isEdit flag, then hands the returned record
 * to NotifyItemUpdated.
 */
using System.Collections.ObjectModel;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
// ReSharper disable StringLiteralTypo

namespace Velviria.Modules.Exchequer.ViewModels
{
    internal class BanksViewModel : ViewModelBase, INavigationAware
    {
        private readonly IDialogService dialogService;
        private readonly IExchequerService exchequerService;

        public BanksViewModel(IDialogService dialogService, IExchequerService exchequerService)
        {
            Title = "مدیریت بانک ها";
            AddBankCommand = new DelegateCommand(AddBank);
            EditBankCommand = new DelegateCommand(EditBank);
            this.dialogService = dialogService;
            this.exchequerService = exchequerService;
        }
        /// <summary>
        /// Set only after the first fetch has added its results, so later navigations back to this
        /// reused instance do not append the same banks again.
        /// </summary>
        private bool loaded;

        #region Properties

        /*--------------------Properties----------------------*/

        private ExBanks bank;

        public ExBanks Bank
        {
            get { return bank; }
            set { SetProperty(ref bank, value); }
        }


        public ObservableCollection<ExBanks> Banks { get; set; } =new ObservableCollection<ExBanks>();

        
        /*--------------------Commands----------------------*/

        public DelegateCommand AddBankCommand { get; set; }
        public DelegateCommand EditBankCommand { get; set; }
        #endregion

        #region Commands

        private void EditBank()
        {
            // Editing needs a selected bank; with no selection the command does nothing.
            if (Bank == null)
                return;
            var parameters = new DialogParameters
            {
                {"bank", Bank},
                {"isEdit", true}
            };
            dialogService.ShowDialog("AddBankDView", parameters, r =>
            {
                // Cancelling, or any result other than Yes, leaves the list unchanged.
                if(r.Result!=ButtonResult.Yes)
                    return;
                var newBank = r.Parameters.GetValue<ExBanks>("bank");
                // Passes the current selection and the dialog's returned record to
                // NotifyItemUpdated so the list reflects the edit.
                Banks.NotifyItemUpdated(Bank, newBank);
            });
        }

        private void AddBank()
        {
            dialogService.ShowDialog("AddBankDView", r =>
            {
                if (r.Result != ButtonResult.Yes)
                    return;
                // A new bank is appended only when the dialog closes with Yes.
                Banks.Add(r.Parameters.GetValue<ExBanks>("bank"));
            });

        }
        #endregion

        public override bool IsRepeat => false;

        /// <summary>
        /// Returning true lets navigation reuse this instance rather than create a new one, which
        /// is what the loaded flag relies on.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        { }

        /// <summary>
        /// The fetch finishes after navigation has returned, so the list fills in asynchronously.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (!loaded)
            {
                Banks.AddRange(await exchequerService.GetBanks());
                loaded = true;
            }
        }
    }
}
