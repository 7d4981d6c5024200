/*
 * Dialog that shows the payments received for one surgery. When it opens it reads the int
 * parameter "surgeryId", fetches that surgery's receives from the repository and adds them to
 * Receives for binding; closing is always allowed.
 */
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Velviria.Projects.Solratix.Data.Dtos;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    internal class SurgeryPaymentDetailsDViewModel : BindableBase, IDialogAware
    {

        private readonly ISolratixRepo repo;
        public ObservableCollection<SurgeryReceiveDto> Receives { get; set; } = [];

        public SurgeryPaymentDetailsDViewModel(ISolratixRepo repo)
        {
            this.repo = repo;
        }

        public string Title => "جزئیات دریافت جراحی";

        public event Action<IDialogResult>? RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            var surgeryId = parameters.GetValue<int>("surgeryId");
            // Items are appended rather than replaced, so entries already in Receives stay.
            Receives.AddRange(await repo.GetSurgeryReceives(surgeryId));
        }
    }
}
