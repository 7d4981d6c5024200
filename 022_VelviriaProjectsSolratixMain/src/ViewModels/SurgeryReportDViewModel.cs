/*
 * Loads a surgery, its patient and any saved surgery report into a Prism dialog, and saves the
 * edited report. OnDialogOpened reads the "surgeryId" parameter and fetches the surgery, the
 * report, the upcoming turns count, the post-up status and the post-up details from the
 * repository. It fills the enum-backed checkbox lists, marking each item from the saved report's
 * flags. Submit folds the selected items back into enum values, copies the free-text fields and
 * hands the report to the repository before raising RequestClose. Submit reads surgery and
 * preReport, which OnDialogOpened sets, so the dialog must have opened first.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    internal class SurgeryReportDViewModel : BindableBase, IDialogAware
    {
        private readonly ISolratixRepo repo;
        /// <summary>
        /// The report being edited. It is null when the repository returned none for this surgery;
        /// Submit then creates one, and after saving it holds the returned report.
        /// </summary>
        AkSurgeryReport preReport;
        private readonly IDialogService dialogService;
        /// <summary>
        /// Set in OnDialogOpened; Submit copies its Id onto the report.
        /// </summary>
        private AkSurgery surgery;
        AkPatients patient;
        private string patientName;

        public string PostUpStatus
        {
            get { return postUpStatus; }
            set { SetProperty(ref postUpStatus, value); }
        }


        /// <summary>
        /// Filled from the repository using the patient's Id, for display only; Submit does not
        /// save it.
        /// </summary>
        public int UncomingTurnsCount
        {
            get { return uncomingTurnsCount; }
            set { SetProperty(ref uncomingTurnsCount, value); }
        }



        public string CustomResult
        {
            get { return customResult; }
            set { SetProperty(ref customResult, value); }
        }


        public string CustomRisk
        {
            get { return customRisk; }
            set { SetProperty(ref customRisk, value); }
        }


        public string CustomSpecial
        {
            get { return customSpecial; }
            set { SetProperty(ref customSpecial, value); }
        }

        /// <summary>
        /// The selected item from PostupSatisfications; its Value is saved as the report's
        /// LatestStatus, or null when nothing is selected.
        /// </summary>
        public EnumValueDto<AkPostupCheckListSatisfications> LatestStatus
        {
            get { return latestStatus; }
            set { SetProperty(ref latestStatus, value); }
        }
        public EnumValueDto<AkPostupCheckListTypes> PostupType
        {
            get { return postupType; }
            set { SetProperty(ref postupType, value); }
        }



        public string SurgeryServices
        {
            get { return surgeryServices; }
            set { SetProperty(ref surgeryServices, value); }
        }
        public string DoctorName
        {
            get { return doctorName; }
            set { SetProperty(ref doctorName, value); }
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
        /// <summary>
        /// Each enum-backed collection below gets one item per enum value when the dialog opens.
        /// </summary>
        public ObservableCollection<PostUpDto> PostUps { get; set; } = new ObservableCollection<PostUpDto>();
        public ObservableCollection<EnumValueDto<AkPostupCheckListTypes>> PostupTypes { get; set; } = new ObservableCollection<EnumValueDto<AkPostupCheckListTypes>>();
        public ObservableCollection<EnumValueDto<AkPostUpRiskDescs>> RiskDescs { get; set; } = new ObservableCollection<EnumValueDto<AkPostUpRiskDescs>>();
        public ObservableCollection<EnumValueDto<AkSurgeryResults>> Results { get; set; } = new ObservableCollection<EnumValueDto<AkSurgeryResults>>();
        public ObservableCollection<EnumValueDto<AkPostupSpecials>> PostupSpecials { get; set; } = new ObservableCollection<EnumValueDto<AkPostupSpecials>>();
        public ObservableCollection<EnumValueDto<AkPostupCheckListSatisfications>> PostupSatisfications { get; set; } = new ObservableCollection<EnumValueDto<AkPostupCheckListSatisfications>>();


        private string patientLastName;
        private string patientNationalCode;
        private string patientMobile;
        private string surgeryServices;
        private string doctorName;
        private EnumValueDto<AkPostupCheckListTypes> postupType;
        private EnumValueDto<AkPostupCheckListSatisfications> latestStatus;
        private string customResult;
        private string customRisk;
        private string customSpecial;
        private int uncomingTurnsCount;
        private string postUpStatus;

        public SurgeryReportDViewModel(ISolratixRepo repo, IDialogService dialogService)
        {
            this.repo = repo;
            this.dialogService = dialogService;
            // No can-execute condition is given, so the command is always enabled.
            SubmitCommand = new DelegateCommand(Submit);
        }



        /// <summary>
        /// The dialog closes only after the repository call has returned.
        /// </summary>
        private async void Submit()
        {
            // With no saved report a new one is built here, and UpdateOrInsertSurgeryReport
            // receives it.
            if (preReport == null)
            {
                preReport = new AkSurgeryReport();
            }
            // Only checked items are kept, and ConvertListToFlaggedEnum turns them into one value
            // of the enum type. This mirrors the HasFlag checks that pre-select the items in
            // OnDialogOpened.
            preReport.Risks = RiskDescs.Where(a => a.IsSelected).Select(a => a.Value).ToList().ConvertListToFlaggedEnum<AkPostUpRiskDescs>();
            preReport.Results = Results.Where(a => a.IsSelected).Select(a => a.Value).ToList().ConvertListToFlaggedEnum<AkSurgeryResults>();
            preReport.Specials = PostupSpecials.Where(a => a.IsSelected).Select(a => a.Value).ToList().ConvertListToFlaggedEnum<AkPostupSpecials>();
            preReport.LatestStatus = LatestStatus?.Value;
            preReport.SurgeryId = surgery.Id;
            // Records the Id of ConstValues.User on the report.
            preReport.ManagerId = ConstValues.User.Id;
            preReport.CustomRisk = CustomRisk;
            preReport.CustomSpecial = CustomSpecial;
            preReport.CustomResult = CustomResult;
            // The returned report replaces preReport, so a second Submit on this instance works on
            // the repository's copy.
            preReport = await repo.UpdateOrInsertSurgeryReport(preReport);
            // Closes with an empty DialogResult that carries no parameters.
            RequestClose.Invoke(new DialogResult());
        }

        #region Dialog Methods

        public string Title => "چک لیست نهایی پست آپ";

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// The dialog may always close; no unsaved-change check is made.
        /// </summary>
        public bool CanCloseDialog() => true;


        public void OnDialogClosed()
        {

        }

        /// <summary>
        /// Order matters: the surgery is loaded first, because the report lookup, the patient, the
        /// status and the post-up calls all use its Id or its Patient.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            surgery = (await repo.GetFullSurgery(parameters.GetValue<int>("surgeryId"))).Surgery;
            preReport = await repo.GetSurgeryReport(surgery.Id);
            patient = surgery.Patient;
            SetSurgeryValues(surgery);
            SetPatientValues(patient);
            PostupTypes.AddRange(Enum.GetValues(typeof(AkPostupCheckListTypes)).Cast<AkPostupCheckListTypes>().Select(a => new EnumValueDto<AkPostupCheckListTypes>(a)));
            PostupSatisfications.AddRange(Enum.GetValues(typeof(AkPostupCheckListSatisfications)).Cast<AkPostupCheckListSatisfications>().Select(a => new EnumValueDto<AkPostupCheckListSatisfications>(a)));
            // An item starts checked only when a report exists, its Risks is set and contains that
            // flag. The "== true" turns the null from a missing report into false.
            RiskDescs.AddRange(Enum.GetValues(typeof(AkPostUpRiskDescs)).Cast<AkPostUpRiskDescs>().Select(a => new EnumValueDto<AkPostUpRiskDescs>(a, preReport?.Risks?.HasFlag(a) == true)));
            Results.AddRange(Enum.GetValues(typeof(AkSurgeryResults)).Cast<AkSurgeryResults>().Select(a => new EnumValueDto<AkSurgeryResults>(a, preReport?.Results?.HasFlag(a) == true)));
            PostupSpecials.AddRange(Enum.GetValues(typeof(AkPostupSpecials)).Cast<AkPostupSpecials>().Select(a => new EnumValueDto<AkPostupSpecials>(a, preReport?.Specials?.HasFlag(a) == true)));             
            // When there is no report or it has no status, no item matches, so LatestStatus
            // becomes null.
            LatestStatus = PostupSatisfications.FirstOrDefault(a => a.Value == preReport?.LatestStatus);
            CustomResult = preReport?.CustomResult;
            CustomRisk = preReport?.CustomRisk;
            CustomSpecial = preReport?.CustomSpecial;
            // Uses patient.Id, so the patient must already have been taken from the surgery.
            UncomingTurnsCount = await repo.GetUncomingTurnsCount(patient.Id);
            PostUpStatus = await repo.GetPostupStatus(surgery.Id);
            var postups = await repo.GetPostUpDetails(surgery.Id);
            // Details are added only when the repository returned a non-null, non-empty result.
            if (postups != null && postups.Any())
            {
                PostUps.AddRange(postups);
            }

        }

        void SetSurgeryValues(AkSurgery surgery)
        {
            DoctorName = surgery.Doctor.Name;
            // Joins service names with " , ". For example, services named X and Y give "X , Y",
            // and a surgery with no services gives an empty string.
            SurgeryServices = string.Join(" , ", surgery.SurgeryServices.Select(a => a.Service).Select(a => a.Name));
        }

        void SetPatientValues(AkPatients patient)
        {
            // Copies the patient's fields into bindable properties for display; none of them are
            // written back in Submit.
            PatientName = patient.Name;
            PatientLastName = patient.LastName;
            PatientNationalCode = patient.NationalCode;
            PatientMobile = patient.Mobile;
        }



        #endregion
    }
}
