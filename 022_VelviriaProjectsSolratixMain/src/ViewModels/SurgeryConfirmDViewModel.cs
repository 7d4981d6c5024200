/*
 * Drives a dialog that reviews one surgery's services and money totals and then finalizes the
 * surgery. OnDialogOpened checks permission, loads the full surgery by id into the shared surgery
 * field and fills SurgeryServices with a done flag per row. It then fills the money summary and
 * the patient fields. Each row edit goes through SurgeryServiceEdited, which sets the service
 * status from the flag and recomputes the money. Submit writes the rows back onto the surgery
 * entity, marks it FinalPatient, saves it and closes with Yes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Velviria.Libs.Core.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    class SurgeryConfirmDViewModel : BindableBase, IDialogAware
    {
        readonly ISolratixRepo repo;
        readonly IDialogService dialogService;

        /// <summary>
        /// Holds the loaded surgery with its services and receives. It stays null until
        /// OnDialogOpened has loaded it, and Submit, SetAccountantValues and SurgeryServiceEdited
        /// all read it.
        /// </summary>
        SurgeryDto surgery;

        string patientName;
        string patientLastName;
        string patientNationalCode;
        string patientMobile;
        private Velviria.Models.Entities.AkPatients patient;
        bool isLoaded;
        decimal surgeryCost;
        decimal totalReceives;
        decimal extraReceive;
        decimal shortageReceive;

        public SurgeryServiceDto SurgeryService {
            get { return surgeryService; }
            set { SetProperty(ref surgeryService, value); }
        }

        public decimal SurgeryCost
        {
            get { return surgeryCost; }
            set { SetProperty(ref surgeryCost, value); }
        }

        public decimal TotalReceives
        {
            get { return totalReceives; }
            set { SetProperty(ref totalReceives, value); }
        }

        public decimal ExtraReceive
        {
            get { return extraReceive; }
            set { SetProperty(ref extraReceive, value); }
        }

        public decimal ShortageReceive
        {
            get { return shortageReceive; }
            set { SetProperty(ref shortageReceive, value); }
        }


        public string PatientName
        {
            get { return patientName; }
            set { SetProperty(ref patientName, value); }
        }

        public string PatientLastName
        {
            get { return patientLastName; }
            set { SetProperty(ref patientLastName, value); }
        }

        public string PatientNationalCode
        {
            get { return patientNationalCode; }
            set { SetProperty(ref patientNationalCode, value); }
        }

        public string PatientMobile
        {
            get { return patientMobile; }
            set { SetProperty(ref patientMobile, value); }
        }
        public DelegateCommand SubmitCommand { get; set; }
        public ObservableCollection<SurgeryServiceDto> SurgeryServices { get; set; } = new();
        SurgeryServiceDto surgeryService;
        public SurgeryConfirmDViewModel(ISolratixRepo repo, IDialogService dialogService)
        {
            this.repo = repo;
            this.dialogService = dialogService;
            SubmitCommand = new(Submit);
        }

        /// <summary>
        /// Refuses to finalize when none of the surgery entity's services has Done status. The
        /// check reads surgery.Surgery.SurgeryServices, not the bound SurgeryServices rows.
        /// </summary>
        async void Submit()
        {
            if (!surgery.Surgery.SurgeryServices.Any(a => a.Status == Models.Enums.Solratix.SurgeryServiceStatus.Done))
            {
                dialogService.ShowMessageDialog("هشدار", "هیچکدام از جراحی ها انجام نشده اند");
                return;
            }

            // Replaces the entity's service list with the entities behind the bound rows, so
            // status changes made through SurgeryServiceEdited are included in the update.
            surgery.Surgery.SurgeryServices = SurgeryServices.Select(a => a.SurgeryService).ToList();
            surgery.Surgery.Status = Models.Enums.Solratix.SurgeryStatuses.FinalPatient;
            // Keeps the entity returned by the repository in place of the one that was sent.
            surgery.Surgery = await repo.UpdateSurgery(surgery.Surgery);
            RequestClose(new DialogResult(ButtonResult.Yes));
        }

        public string Title => "مراجعه و تایید جراحی";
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
            if (!PermissionChecker.HasPermission(typeof(Views.SurgeryConfirmDView)))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                // Queues the close as a dispatcher operation and awaits it, so the No result is
                // raised outside the opening call's own code path.
                await Application.Current.Dispatcher.BeginInvoke(() => {
                    RequestClose?.Invoke(new DialogResult(ButtonResult.No));
                });
                return;
            }

            // Expects an int under the "surgeryId" key of the dialog parameters.
            surgery = await repo.GetFullSurgery(parameters.GetValue<int>("surgeryId"));
            patient = surgery.Surgery.Patient;
            foreach (var item in surgery.Services)
            {
                // Derives the checkbox state only from the Done status; every other status, Failed
                // included, shows as not done.
                if (item.SurgeryService.Status == Models.Enums.Solratix.SurgeryServiceStatus.Done)
                {
                    item.IsDone = true;
                }
                else
                {
                    item.IsDone = false;
                }
                SurgeryServices.Add(item);
            }
            SetAccountantValues();
            SetPatientValues(patient);
        }

        /// <summary>
        /// Recomputes the money summary. With no receives the received total is zero and the cost
        /// is still computed.
        /// </summary>
        void SetAccountantValues()
        {
            // A null or empty receive list gives a total of zero. The cost and the extra and
            // shortage amounts are still computed below.
            if (surgery.Receives == null || !surgery.Receives.Any())
            {
                TotalReceives = 0;
            }
            else
            {
                // Discounts are subtracted, not added. For example, receives of 1000 cash and 200
                // discount give a total of 800.
                TotalReceives = surgery.Receives.Where(a => a.Receive.ReceiveType != Models.Enums.Solratix.SurgeryReceiveTypes.Discount).Sum(a => a.Receive.Amount)
                    - surgery.Receives.Where(a => a.Receive.ReceiveType == Models.Enums.Solratix.SurgeryReceiveTypes.Discount).Sum(a => a.Receive.Amount);
            }
            // Cost sums the prices of every service that is not Failed, so services with other
            // non-Done statuses still count. With services of 500 (Done) and 400 (Failed), the
            // cost is 500 and a total of 800 gives ExtraReceive 300 and ShortageReceive 0.
            SurgeryCost = SurgeryServices.Where(a => a.SurgeryService.Status != Models.Enums.Solratix.SurgeryServiceStatus.Failed).Sum(a => a.SurgeryService.Price);
            // At most one of ExtraReceive and ShortageReceive is non-zero, and both are zero when
            // total equals cost.
            ExtraReceive = TotalReceives > SurgeryCost ? TotalReceives - SurgeryCost : 0;
            ShortageReceive = TotalReceives < SurgeryCost ? SurgeryCost - TotalReceives : 0;
        }

        void SetPatientValues(Models.Entities.AkPatients patient)
        {
            PatientName = patient.Name;
            PatientLastName = patient.LastName;
            PatientNationalCode = patient.NationalCode;
            PatientMobile = patient.Mobile;
        }

        internal void SurgeryServiceEdited(SurgeryServiceDto e)
        {
            // Maps the flag to Done or Failed only, so an edited row never keeps any other status.
            // The recompute afterwards drops Failed rows from the cost.
            e.SurgeryService.Status = e.IsDone ? Models.Enums.Solratix.SurgeryServiceStatus.Done : Models.Enums.Solratix.SurgeryServiceStatus.Failed;
            SetAccountantValues();
        }
    }
}
