/*
 * Drives a dialog that sends a rejected counter correction to a manager again. OnDialogOpened
 * checks permission, takes the counter DTO passed under "counter", shows its items in
 * PreSurgeryTasks and picks the subject text from the counter type. Submit sets the counter to
 * WaitingForManager, copies the item entities back onto it, saves it through the repository and
 * closes with Yes.
 */
using System;
using System.Collections.Generic;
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
    class SurgeryCounterDViewModel : BindableBase, IDialogAware
    {
        readonly ISolratixRepo repo;
        readonly IDialogService dialogService;
        SurgeryCounterDto counter;
        string subject;

        public string Subject
        {
            get { return subject; }
            set { SetProperty(ref subject, value); }
        }

        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand<object> SetSummariesCommand { get; set; }

        public ObservableCollection<SurgeryCounterItemDto> PreSurgeryTasks { get; set; } = new();
        public SurgeryCounterDViewModel(ISolratixRepo repo, IDialogService dialogService)
        {
            this.repo = repo;
            this.dialogService = dialogService;
            SubmitCommand = new(Submit);
            SetSummariesCommand = new(SetSummaries);
        }

        void SetSummaries(object obj)
        {
            // Does nothing when no event argument is supplied.
            if (obj == null)
            {
                return;
            }
            var e = (Syncfusion.UI.Xaml.Grid.GridUnBoundRowEventsArgs)obj;
        }

        async void Submit()
        {
            counter.Counter.CounterStatus = Models.Enums.Solratix.AkReportStatuses.WaitingForManager;
            // Rebuilds the entity's item list from the DTO items, so the saved counter carries the
            // item entities shown in the grid.
            counter.Counter.CounterItems = counter.CounterItems.Select(a => a.CounterItem).ToList();
            // Keeps the counter returned by the repository.
            counter.Counter = await repo.UpdateSurgeryCounter(counter.Counter);
            RequestClose(new DialogResult(ButtonResult.Yes));
        }

        public string Title => "ارسال اصلاحیه کانتر به مدیر";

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
            if (!PermissionChecker.HasPermission(typeof(Views.SurgeryCounterDView)))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                await Application.Current.Dispatcher.BeginInvoke(() => {
                    RequestClose?.Invoke(new DialogResult(ButtonResult.No));
                });
                return;
            }

            // The passed DTO is used directly, so the changes made in Submit land on the object
            // the caller passed in.
            counter = parameters.GetValue<SurgeryCounterDto>("counter");
            PreSurgeryTasks.AddRange(counter.CounterItems);
            PreSurgeryTasks.Refresh();
            // Only the Laboratory counter type gets the laboratory wording; every other type gets
            // the second text.
            Subject = counter.Counter.CounterType == Models.Enums.Solratix.PreSurgeryTaskTypes.Laboratory
                      ? "ارسال مجدد کانتر آزمایشگاه به مدیر"
                      : "ارسال مجدد کانتر عکاسی به مدیر";
        }
    }
}
