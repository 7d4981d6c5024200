/*
 * Backs a Prism dialog for following up an existing turn, where the user marks it returned, called
 * or cancelled. OnDialogOpened loads the turn by id and checks the permission for its turn type,
 * closing the dialog when that is missing. Otherwise it pre-fills the next-day Shamsi date, the
 * doctors who offer the turn's services and any stored call time. ChangeStatus records the chosen
 * status in newStatus. Submit then validates input for that status, inserts a follow-up turn when
 * it is Returned, appends any description to the original turn, saves it and closes with Yes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    class TurnFollowUpDViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Filled only in OnDialogOpened, with doctors whose services overlap the turn's; if none
        /// match it stays empty and Doctor stays null.
        /// </summary>
        public ObservableCollection<DoctorDto> Doctors { get; set; } = new ObservableCollection<DoctorDto>();
        private List<DoctorDto> allDoctors;

        private DoctorDto doctor;
        private TurnDto turn;
        private string turnDate;
        /// <summary>
        /// Starts as the time of day when the view model is built; OnDialogOpened replaces it only
        /// when the turn already has a call time.
        /// </summary>
        private TimeSpan? callTime = DateTime.Now.TimeOfDay;
        private readonly IDialogService dialogService;
        private readonly ISolratixRepo repo;
        private string desc;
        public DoctorDto Doctor { get => doctor; set => SetProperty(ref doctor, value); }
        public string Desc { get => desc; set => SetProperty(ref desc, value); }
        public string TurnDate { get => turnDate; set => SetProperty(ref turnDate, value); }
        public TurnDto Turn { get => turn; set => SetProperty(ref turn, value); }
        public TimeSpan? CallTime { get => callTime; set => SetProperty(ref callTime, value); }
        public DelegateCommand<object> ChangeStatusCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        /// <summary>
        /// Defaults to Returned, so Submit without any ChangeStatus call follows the return-visit
        /// path and needs a doctor and date.
        /// </summary>
        AkTurnStatuses newStatus = AkTurnStatuses.Returned;
        public TurnFollowUpDViewModel(IDialogService dialogService, ISolratixRepo repo)
        {
            ChangeStatusCommand = new DelegateCommand<object>(ChangeStatus);
            SubmitCommand = new DelegateCommand(Submit);
            this.dialogService = dialogService;
            this.repo = repo;
        }

        /// <summary>
        /// Validation returns early with a warning dialog and leaves the turn unchanged; only a
        /// fully validated path reaches the repository calls and closes the dialog.
        /// </summary>
        private async void Submit()
        {
            if (newStatus == AkTurnStatuses.Called)
            {
                if (!CallTime.HasValue)
                {
                    dialogService.ShowMessageDialog("هشدار", "ساعت تماس انتخاب نشده است");
                    return;
                }
            }
            // Set only on the Returned path, where date.Value is read when building the new turn.
            DateTime? date = null;
            if (newStatus == AkTurnStatuses.Returned)
            {
                if (Doctor is null)
                {
                    dialogService.ShowMessageDialog("هشدار", "پزشک انتخاب نشده است");
                    return;
                }
                // Any exception from parsing the typed Shamsi text, including an empty field, is
                // reported as a date-format warning.
                try
                {
                    date = PersianDateTime.Parse(TurnDate).ToDateTime();
                }
                catch (Exception)
                {
                    dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
                    return;
                }
                // Compares calendar days only, so a chosen date on the same day as the existing
                // turn is rejected whatever its time.
                if (date.Value.Date == Turn.Turn.Date.Date)
                {
                    dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده با تاریخ نوبت قبلی یکسان است");
                    return;
                }
            }

            var preTurn = Turn.Turn;
            // The status is written for every choice, Cancel included; Cancel adds no other change
            // beyond an optional description.
            preTurn.TurnStatus = newStatus;
            if (newStatus == AkTurnStatuses.Called)
            {
                preTurn.CallTime = CallTime;
            }
            else if (newStatus == AkTurnStatuses.Returned)
            {
                // The follow-up turn keeps the patient, thread, type, subject, surgery reference,
                // services and descriptions of the previous turn, but takes the chosen doctor and
                // date, the current user and status None. Descriptions are copied before Desc is
                // appended below, so the new text lands only on the previous turn.
                var toinsert = new AkTurns()
                {
                    Date = date.Value,
                    DoctorId = Doctor.Doctor.Id,
                    PatientId = preTurn.PatientId,
                    Services = preTurn.Services.Select(x =>
                      new AkTurnServices()
                      {
                          Price = x.Price,
                          ServiceId = x.ServiceId,
                          Status = x.Status
                      }).ToList(),
                    ThreadId = preTurn.ThreadId,
                    TurnType = preTurn.TurnType,
                    UserId = ConstValues.User.Id,
                    TurnStatus = AkTurnStatuses.None,
                    Subject = preTurn.Subject,
                    Descs = preTurn.Descs?.Select(x =>
                      new AkTurnDescs()
                      {
                          Date = x.Date,
                          Desc = x.Desc,
                          UserId = x.UserId
                      }).ToList(),
                    RefSurgeryId = preTurn?.RefSurgeryId
                };
                // The new turn is inserted before the previous one is updated, so the insert is
                // already stored if the update that follows fails.
                await repo.InsertTurn(toinsert);
            }

            // A null or empty Desc adds no description entry.
            if (!string.IsNullOrEmpty(Desc))
            {
                if (preTurn.Descs == null)
                {
                    preTurn.Descs = new List<AkTurnDescs>();
                }
                preTurn.Descs.Add(new AkTurnDescs()
                {
                    Date = DateTime.Now,
                    Desc = Desc,
                    UserId = ConstValues.User.Id
                });
            }
            // Saves status, call time and descriptions; RequestClose with Yes is raised only after
            // this await completes.
            preTurn = await repo.UpdateTurn(preTurn);
            RequestClose(new DialogResult(ButtonResult.Yes));
        }

        /// <summary>
        /// Reads the command parameter as text, mapping 1 to Returned, 2 to Called and 3 to Cancel;
        /// any other number or non-numeric text keeps the previous status.
        /// </summary>
        private void ChangeStatus(object obj)
        {
            if (int.TryParse(obj.ToString(), out var status))
            {
                switch (status)
                {
                    case 1:
                        newStatus = AkTurnStatuses.Returned;
                        break;
                    case 2:
                        newStatus = AkTurnStatuses.Called;
                        break;
                    case 3:
                        newStatus = AkTurnStatuses.Cancel;
                        break;
                    default:

                        break;
                }
            }
        }

        public string Title => "پیگیری نوبت";

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Closing is never blocked, whatever state the form is in.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Expects an int parameter named turnId; everything after the first await uses the loaded
        /// Turn.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            var turnId = parameters.GetValue<int>("turnId");
            Turn = await repo.GetTurn(turnId);
            AkCategories category;
            // Skin maps to Main, Clinic to Clinic and Surgicial to Surgery; any other turn type
            // falls through to Laser.
            if (Turn.Turn.TurnType == AkTurnTypes.Skin)
                category = AkCategories.Main;
            else if (Turn.Turn.TurnType == AkTurnTypes.Clinic)
                category = AkCategories.Clinic;
            else if (Turn.Turn.TurnType == AkTurnTypes.Surgicial)
                category = AkCategories.Surgery;
            else
                category = AkCategories.Laser;

            // Each category checks its own permission; on failure a warning is shown, the close
            // with No is queued, and the method returns before the date, doctors or call time are
            // filled.
            if (category == AkCategories.Main)
            {
                if (!PermissionChecker.HasPermission(AkPermissions.FollowSkinTurns))
                {
                    dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                    // Posts the close through the application dispatcher instead of raising it
                    // inline; the null check skips it when nothing is subscribed.
                    await Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RequestClose?.Invoke(new DialogResult(ButtonResult.No));

                    });
                    return;
                }
            }
            else if (category == AkCategories.Clinic)
            {
                if (!PermissionChecker.HasPermission(AkPermissions.ArrangingClinicTurn))
                {
                    dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                    await Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RequestClose?.Invoke(new DialogResult(ButtonResult.No));

                    });
                    return;
                }
            }
            else if (category == AkCategories.Surgery)
            {
                if (!PermissionChecker.HasPermission(AkPermissions.FollowSurgeryTurn))
                {
                    dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                    await Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RequestClose?.Invoke(new DialogResult(ButtonResult.No));

                    });
                    return;
                }
            }
            else if (category == AkCategories.Laser)
            {
                if (!PermissionChecker.HasPermission(AkPermissions.LaserTurnRegistration))
                {
                    dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                    await Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RequestClose?.Invoke(new DialogResult(ButtonResult.No));

                    });
                    return;
                }
            }

            // Proposes the day after the existing turn, so the default passes Submit's same-day
            // check; for example, a turn on 10 March pre-fills 11 March in Shamsi form.
            TurnDate = Turn.Turn.Date.AddDays(1).ConvertMiladiToShamsi();
            allDoctors = (await repo.GetFullDoctors()).ToList();
            // Gathers the service objects reached through each turn service; matching below relies
            // on their Equals.
            var turnServices = Turn.Services.Select(a => a.Service).Select(a => a.Service).ToList();

            // Doctor is preselected only when the turn's current doctor is among the filtered
            // list; otherwise it is left null and must be picked.
            if (allDoctors.Any(a => a.Services.Any(z => turnServices.Contains(z))))
            {
                Doctors.AddRange(allDoctors.Where(x => x.Services.Any(z => turnServices.Contains(z))));
                Doctor = Doctors.FirstOrDefault(a => a.Doctor.Id == Turn.Turn.DoctorId);
            }

            // Without a stored call time the constructor default stays in place.
            if (Turn.Turn.CallTime.HasValue)
            {
                CallTime = Turn.Turn.CallTime;
            }
        }
    }
}
