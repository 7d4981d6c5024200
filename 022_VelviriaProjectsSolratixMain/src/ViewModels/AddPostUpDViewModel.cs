/*
 * Backs a Prism dialog that books a post-up turn for a patient after a surgery. OnDialogOpened
 * checks permission, loads the full surgery from the "surgeryId" parameter, fills the patient and
 * doctor fields, and caches consult services and all holidays before it sets isLoaded. From then
 * on, each change to TurnDate runs EvaluateDayLogs, which rebuilds DayLogs with holiday, leave and
 * turn-count notes for the chosen day. Submit checks the service and the date, refuses a day on
 * which the repository already reports a post-up for the same patient and doctor, then inserts the
 * turn and closes the dialog, returning it under "turn".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    internal class AddPostUpDViewModel : BindableBase, IDialogAware
    {
        #region Fields

        private string patientName;

        private string patientLastName;

        private string patientNationalCode;

        private string patientMobile;

        private string doctorName;

        private string surgeryDate;

        private string desc;

        /// <summary>
        /// Set in OnDialogOpened; Submit, EvaluateDayLogs and SetValues all read the patient,
        /// doctor and surgery ids from it.
        /// </summary>
        private SurgeryDto surgery;

        /// <summary>
        /// Stays false until OnDialogOpened has loaded everything, so property changes made during
        /// setup do not trigger day evaluation.
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// True while EvaluateDayLogs is running; a TurnDate change that arrives meanwhile does not
        /// start a second evaluation.
        /// </summary>
        private bool isBusy = false;

        /// <summary>
        /// Blocks a repeated Submit while the duplicate check and insert are awaited; it is reset
        /// only when the duplicate check fails.
        /// </summary>
        private bool isSubmitting = false;

        private readonly ISolratixRepo repo;

        private readonly IDialogService dialogService;

        #endregion

        #region Properties

        public AkServices Service { get => service; set => SetProperty(ref service, value); }

        public string Desc { get => desc; set => SetProperty(ref desc, value); }

        public string TurnDate { get => turnDate; set => SetProperty(ref turnDate, value); }

        public string PatientName { get => patientName; set => SetProperty(ref patientName, value); }
        public string PatientLastName { get => patientLastName; set => SetProperty(ref patientLastName, value); }
        public string PatientNationalCode { get => patientNationalCode; set => SetProperty(ref patientNationalCode, value); }
        public string PatientMobile { get => patientMobile; set => SetProperty(ref patientMobile, value); }
        public string DoctorName { get => doctorName; set => SetProperty(ref doctorName, value); }
        public string SurgeryDate { get => surgeryDate; set => SetProperty(ref surgeryDate, value); }

        /// <summary>
        /// Reuses the log entry and type definitions of AddTurnDViewModel, so both dialogs show day
        /// notes in the same shape.
        /// </summary>
        public ObservableCollection<AddTurnDViewModel.DayLogModel> DayLogs { get; set; } = new ObservableCollection<AddTurnDViewModel.DayLogModel>();

        public ObservableCollection<AkServices> Services { get; set; } = new ObservableCollection<AkServices>();

        public DelegateCommand SubmitCommand { get; set; }

        #endregion

        public AddPostUpDViewModel(ISolratixRepo repo, IDialogService dialogService)
        {
            // The view model listens to its own notifications so that setting TurnDate from the
            // view starts the day evaluation.
            this.PropertyChanged += AddPostUpDViewModel_PropertyChanged;
            this.repo = repo;
            this.dialogService = dialogService;
            // No CanExecute is given, so the command is always enabled and Submit does its own
            // checks.
            SubmitCommand = new DelegateCommand(Submit);
        }
        #region Methods
        /// <summary>
        /// Requires OnDialogOpened to have loaded surgery. A TurnDate that cannot be parsed as a
        /// Persian date shows a warning and stops before anything is saved.
        /// </summary>
        private async void Submit()
        {
            if (isSubmitting)
                return;
            if (Service == null)
            {
                dialogService.ShowMessageDialog("هشدار", "خدمت انتخاب نشده است");
                return;
            }
            DateTime dt;
            try
            {
                dt = PersianDateTime.Parse(TurnDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ انتخاب شده صحیح نمی باشد");
                return;
            }
            isSubmitting = true;
            // The duplicate check uses only the date part, so any existing post-up on that
            // calendar day blocks the new one.
            var validHolder = await repo.HasPostupInDate(surgery.Surgery.PatientId, dt.Date, surgery.Surgery.DoctorId);
            if (validHolder)
            {
                isSubmitting = false;
                dialogService.ShowMessageDialog("هشدار", "این بهجو در این روز یک نوبت ثبت شده دیگر نیز دارد و امکان ثبت نوبت جدید وجود ندارد");
                return;
            }
            // Builds a free-mode post-up turn with exactly one service, priced at the service's
            // base price and marked pending; Descs stays null when the description is empty, so no
            // blank note row is created.
            var turn = new AkTurns
            {
                Date = dt,
                Descs = string.IsNullOrEmpty(Desc) ? null : new List<AkTurnDescs>() { new AkTurnDescs { Desc = Desc, UserId = ConstValues.User.Id } },
                DoctorId = surgery.Surgery.DoctorId,
                RefSurgeryId = surgery.Surgery.Id,
                TurnType = AkTurnTypes.PostUp,
                TurnMode = AkTurnModes.Free,
                UserId = ConstValues.User.Id,
                Services = new List<AkTurnServices>() {
                    new AkTurnServices
                    {
                        ServiceId = Service.Id,
                        Price = Service.BasePrice,
                        Status = SurgeryServiceStatus.Pending,
                    }
                },
                PatientId = surgery.Surgery.PatientId
            };
            // The turn returned by the repository replaces the local one, and that returned object
            // is what the caller receives.
            turn = await repo.InsertTurn(turn);
            DialogParameters p = new DialogParameters()
            {
                {"turn", turn }
            };
            RequestClose(new DialogResult(ButtonResult.Yes, p));
        }
        /// <summary>
        /// Only the "TurnDate" property triggers work here, and only after loading has finished.
        /// </summary>
        private async void AddPostUpDViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (!isLoaded)
                return;
            if (e.PropertyName == "TurnDate")
            {
                var cts = new CancellationTokenSource();
                if (isBusy)
                {
                    cts.Cancel();
                }
                else
                {
                    isBusy = true;
                    await EvaluateDayLogs(cts);
                    isBusy = false;
                }
            }
        }
        /// <summary>
        /// Clears DayLogs first, so an empty or unparsable date leaves the list empty rather than
        /// showing notes for the previous date.
        /// </summary>
        private async Task EvaluateDayLogs(CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested)
                cts.Cancel();
            DayLogs.Clear();
            if (string.IsNullOrEmpty(TurnDate))
                return;
            DateTime? dt = null;
            try
            {
                dt = PersianDateTime.Parse(TurnDate).ToDateTime();
            }
            catch
            {
                return;
            }
            // A holiday matches when the date falls inside its range and both ends count, e.g. a
            // 1st-to-3rd holiday matches a date on the 3rd.
            var holidays = allHolidays.Where(a => a.Holiday.FromDate.Date <= dt.Value.Date && a.Holiday.UntilDate.Date >= dt.Value.Date).ToList();
            if (holidays.Any())
            {
                // One note is added for each matching national holiday and one for each manual
                // holiday, so two overlapping entries give two notes.
                foreach (var item in holidays.Where(a => a.Holiday.HolidayType == HolidayTypes.Nationally))
                {
                    DayLogs.Add(new AddTurnDViewModel.DayLogModel("این تاریخ تعطیل رسمی است", AddTurnDViewModel.DayLogTypes.PublicHoliday));
                }
                foreach (var item in holidays.Where(a => a.Holiday.HolidayType == HolidayTypes.Manual))
                {
                    DayLogs.Add(new AddTurnDViewModel.DayLogModel("در این تاریخ مجموعه تعطیل است", AddTurnDViewModel.DayLogTypes.PublicHoliday));
                }
                // For each leave entry on that day, a note is added whenever any leave entry on
                // that day belongs to the surgery's doctor.
                foreach (var item in holidays.Where(a => a.Holiday.HolidayType == HolidayTypes.DoctorLeave))
                {
                    if (surgery.Surgery.Doctor != null)
                        if (holidays.Any(a => a.Holiday.HolidayType == HolidayTypes.DoctorLeave && a.Holiday.DoctorId == surgery.Surgery.Doctor.Id))
                            DayLogs.Add(new AddTurnDViewModel.DayLogModel("دکتر در این روز حضور ندارد", AddTurnDViewModel.DayLogTypes.PublicHoliday));
                }
            }
            // The turn notes come from the repository on every date change rather than from a
            // cache like the holidays.
            var turns = await repo.GetTurns(dt.Value);
            if (turns.Any())
            {
                DayLogs.Add(new AddTurnDViewModel.DayLogModel($"در این روز {turns.Count} نوبت داده شده است", AddTurnDViewModel.DayLogTypes.TotalDayTurns));
                if (surgery.Surgery.Doctor != null)
                {
                    // Counts only that doctor's turns whose first service is in the Examination
                    // category; a turn without services counts as not matching.
                    var dTurnsCount = turns.Where(a => a.DoctorId == surgery.Surgery.Doctor.Id && a.Services.FirstOrDefault()?.Service?.Section?.Category == AkCategories.Examination).Count();
                    DayLogs.Add(new AddTurnDViewModel.DayLogModel($"پزشک {surgery.Surgery.Doctor.Name} در این روز {dTurnsCount} نوبت دارد", AddTurnDViewModel.DayLogTypes.DoctorTurns));
                }
            }
        }
        public string Title => "ثبت نوبت پست آپ";
        public event Action<IDialogResult> RequestClose;
        /// <summary>
        /// Starts as the current date in short format, set through the field so that no change
        /// notification is raised.
        /// </summary>
        private string turnDate = DateTime.Now.ToShortDateString();
        /// <summary>
        /// Filled once in OnDialogOpened and only filtered in memory afterwards.
        /// </summary>
        private List<HolidayDto> allHolidays = new List<HolidayDto>();
        private AkServices service;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            // Without permission the dialog shows a warning and closes with No; the close is
            // queued on the dispatcher so it runs after the open call has returned.
            if (!PermissionChecker.HasPermission(typeof(Views.AddPostUpDView)))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                await Application.Current.Dispatcher.BeginInvoke(() => RequestClose?.Invoke(new DialogResult(ButtonResult.No)));
                return;
            }
            surgery = await repo.GetFullSurgery(parameters.GetValue<int>("surgeryId"));
            SetValues(surgery);
            // Only Consult-category services are offered; when there are none, the user is warned
            // but the dialog stays open.
            var services = await repo.GetServices(AkCategories.Consult);
            if (services.Any())
                Services.AddRange(services);
            else
                dialogService.ShowMessageDialog("هشدار", "هیچ خدمتی برای پست آپ تعریف نشده است");
            allHolidays.AddRange(await repo.GetHolidays());
            // Set last, so day evaluation can rely on surgery and allHolidays being loaded.
            isLoaded = true;
        }
        /// <summary>
        /// Reads Patient and Doctor directly, so both must be present on the loaded surgery.
        /// </summary>
        private void SetValues(SurgeryDto surgery)
        {
            PatientName = surgery.Surgery.Patient.Name;
            PatientLastName = surgery.Surgery.Patient.LastName;
            PatientNationalCode = surgery.Surgery.Patient.NationalCode;
            PatientMobile = surgery.Surgery.Patient.Mobile;
            DoctorName = surgery.Surgery.Doctor.Name;
            SurgeryDate = surgery.Date;
        }
        #endregion
    }
}
