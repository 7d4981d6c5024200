/*
 * Backs the list of saved charges. OnNavigatedTo reloads Charges from the service each time the
 * view is shown, and Charge holds the current selection. RemoveCommand asks for Yes/No
 * confirmation before deleting that charge through the service and removing it from Charges.
 * Because IsNavigationTarget returns true, Prism reuses this view model on later navigations, and
 * the reload keeps it current.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Projects.Caldalin.Models.Dtos;
using Velviria.Projects.Caldalin.Models.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;

namespace Velviria.Projects.Caldalin.Main.ViewModels
{
    internal class CaldalinChargeListViewModel : ViewModelBase, INavigationAware
    {
        private CaldalinChargeDto charge;
        private readonly ICaldalinService caldalinService;
        private readonly IDialogService dialogService;
        public ObservableCollection<CaldalinChargeDto> Charges { get; set; } = new ObservableCollection<CaldalinChargeDto>();
        public CaldalinChargeDto Charge
        {
            get { return charge; }
            set { SetProperty(ref charge, value); }
        }
        public DelegateCommand RemoveCommand { get; set; }
        public CaldalinChargeListViewModel(ICaldalinService caldalinService, IDialogService dialogService)
        {
            Title = "لیست شارژها";

            RemoveCommand = new DelegateCommand(Remove);

            this.caldalinService = caldalinService;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// With no selection it only warns. Otherwise the delete happens inside the dialog
        /// callback, so nothing changes unless Yes is chosen.
        /// </summary>
        private void Remove()
        {
            if(Charge == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ عملیات شارژی انتخاب نشده است");
                return;
            }

            dialogService.ShowMessageDialog(
                "هشدار",
                "آیا از حذف این عملیات اطمینان دارید؟",
                System.Windows.MessageBoxButton.YesNo,
                r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // Removes the entity the DTO wraps through the service, then removes the DTO
                    // from the bound collection so the list updates without a reload.
                    caldalinService.RemoveCharge(Charge.CaldalinCharge);
                    Charges.Remove(Charge);
                    dialogService.ShowMessageDialog("پیغام", "حذف عملیات با موفقیت انجام شد");
                }
            }
            );
        }

        public override bool IsRepeat => false;

        /// <summary>
        /// Returning true lets Prism reuse this instance for every navigation request to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// Each navigation to the view replaces Charges with the saved charges fetched from the service.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            var charges = await caldalinService.GetCharges();
            Charges.Clear();
            Charges.AddRange(charges);
        }
    }
}
