/*
 * A Prism dialog view model that confirms a turn, a surgery, or both. OnDialogOpened loads each
 * record whose id is passed in the dialog parameters and fills Turn, Surgery and TurnTime, so it
 * must run before SubmitCommand is used. It also maps the turn's type to a category and checks
 * that category's permission, closing the dialog with ButtonResult.No when the permission is
 * missing. Submit then writes the chosen time, a confirmed status and any description into each
 * loaded entity, saves it through the repository, and closes with ButtonResult.Yes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Windows;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using PersianDateTime;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    internal class TurnConfirmDViewModel : BindableBase, IDialogAware
    {
        private readonly ISolratixRepo repo;
        private readonly IDialogService dialogService;
        /// <summary>
        /// The same time is written to both the turn and the surgery on submit, so confirming both
        /// in one dialog gives them equal times.
        /// </summary>
        private TimeSpan turnTime;
        private TurnDto turn;
        private SurgeryDto surgery;
        private string desc;
        public SurgeryDto Surgery
        {
            get { return surgery; }
            set { SetProperty(ref surgery, value); }
        }

        public string Desc
        {
            get { return desc; }
            set { SetProperty(ref desc, value); }
        }
        public TurnDto Turn
        {
            get
            {
                return turn;
            }
            set { SetProperty(ref turn, value); }
        }
        public TimeSpan TurnTime
        {
            get { return turnTime; }
            set { SetProperty(ref turnTime, value); }
        }
        public DelegateCommand SubmitCommand { get; set; }
        public TurnConfirmDViewModel(ISolratixRepo repo,IDialogService dialogService)
        {
            this.repo = repo;
            this.dialogService = dialogService;
            SubmitCommand = new DelegateCommand(Submit);
        }
        /// <summary>
        /// This is the status given to every turn submitted here; nothing in this class assigns it
        /// again.
        /// </summary>
        private AkTurnStatuses newStatus = AkTurnStatuses.Confirmed;
        /// <summary>
        /// Turn and Surgery are handled independently. A dialog opened with both ids updates both,
        /// and one opened with neither closes with Yes without saving anything.
        /// </summary>
        private async void Submit()
        {
            if (Turn != null)
            {
                var t = Turn.Turn;
                t.TurnStatus = newStatus;
                t.Time = TurnTime;

                // A null or empty description adds no entry, so the turn's existing descriptions
                // stay as they are.
                if (!string.IsNullOrEmpty(Desc))
                {
                    // Descs is created only when null. Each submit with text appends a new dated
                    // entry, unlike the surgery below, whose single Desc is overwritten.
                    t.Descs ??= new List<AkTurnDescs>();
                    t.Descs.Add(new AkTurnDescs()
                    {
                        Date = DateTime.Now,
                        Desc = Desc,
                        UserId = ConstValues.User.Id,
                    });
                }

                t = await repo.UpdateTurn(t);
            }

            if (Surgery != null)
            {
                var s = Surgery.Surgery;
                s.Status = SurgeryStatuses.Confirm;
                s.Time = TurnTime;
                // Only a non-empty description replaces the surgery's Desc; otherwise the stored
                // one is kept.
                if (!string.IsNullOrEmpty(Desc))
                {
                    s.Desc = Desc;
                }
                s = await repo.UpdateSurgery(s);
            }
            // This is reached only after both updates have been awaited, so the caller sees Yes
            // once saving has finished.
            RequestClose(new DialogResult(ButtonResult.Yes));
        }
        public string Title => "تایید نوبت";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// The turn and the surgery are fetched one after the other, and each is fetched only if
        /// its key is present, so either property may stay null.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters.ContainsKey("turnId"))
            {
                var turnId = parameters.GetValue<int>("turnId");
                Turn = await repo.GetTurn(turnId);
            }
            if (parameters.ContainsKey("surgeryId"))
            {
                Surgery = await repo.GetFullSurgery(parameters.GetValue<int>("surgeryId"));
            }

            // The time comes from the first available source: an explicit "time" parameter, then
            // the turn's stored time (null becomes zero), then the surgery's time. With none of
            // these, TurnTime keeps its default of zero.
            if (parameters.ContainsKey("time"))
            {
                TurnTime = parameters.GetValue<TimeSpan>("time");
            }
            else if(Turn != null)
            {
                TurnTime = Turn.Turn.Time ?? TimeSpan.Zero;
            }
            else if (Surgery != null)
            {
                TurnTime = Surgery.Time;
            }

            // With no turn loaded, the type is null and matches none of the cases. A surgery-only
            // dialog therefore falls to Others and is checked against OtherWorksRecordAdd.
            var turnCat = Turn?.Turn?.TurnType == AkTurnTypes.Normal
                ? AkCategories.Visit
                : Turn?.Turn?.TurnType == AkTurnTypes.Emergency
                    ? AkCategories.Emergency
                    : Turn?.Turn?.TurnType == AkTurnTypes.Internal
                        ? AkCategories.Internal
                        : AkCategories.Others;
            // Visit is chosen only when a turn is loaded, so dereferencing Turn.Turn here cannot
            // meet a null turn. This warning does not stop the dialog.
            if (turnCat is AkCategories.Visit && repo.PatientHasSurgery(Turn.Turn.PatientId))
            {
                dialogService.ShowMessageDialog("هشدار", "کاربر گرامی، این بهجو جراحی شده است. \n لطفا جهت نوبت دهی با بخش ویزیت بعد از جراحی هماهنگ کنید");
            }
            if (turnCat is AkCategories.Visit)
            {
                // Each category is checked against its own permission. On failure, the already
                // loaded data stays in place but nothing is saved.
                if (!PermissionChecker.HasPermission(AkPermissions.TurnAdd))
                {
                    dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                    // The close is queued on the UI dispatcher instead of being raised inline.
                    // Awaiting the operation resumes after it has run, and the return then skips
                    // the remaining checks.
                    await Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RequestClose?.Invoke(new DialogResult(ButtonResult.No));
                    });
                    return;
                }
            }
            else if (turnCat is AkCategories.Internal)
            {
                if (!PermissionChecker.HasPermission(AkPermissions.InternalTurnAdd))
                {
                    dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                    await Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RequestClose?.Invoke(new DialogResult(ButtonResult.No));
                    });
                    return;
                }
            }
            else if (turnCat is AkCategories.Emergency)
            {
                if (!PermissionChecker.HasPermission(AkPermissions.EmergencyTurnAdd))
                {
                    dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                    await Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RequestClose?.Invoke(new DialogResult(ButtonResult.No));
                    });
                    return;
                }
            }
            else if (turnCat is AkCategories.Others)
            {
                if (!PermissionChecker.HasPermission(AkPermissions.OtherWorksRecordAdd))
                {
                    dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                    await Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RequestClose?.Invoke(new DialogResult(ButtonResult.No));
                    });
                    return;
                }
            }
        }
    }
}
