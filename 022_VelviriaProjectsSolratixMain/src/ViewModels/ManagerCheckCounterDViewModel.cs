/*
 * Backs a dialog in which a manager reviews a received personnel counter and approves or rejects
 * it. OnDialogOpened must run first: it takes the counter and the manager id from the dialog
 * parameters and lists the counter's items in Turns. Approving and rejecting both write the
 * status, manager and response time onto the counter's report, copy the items' report entries
 * back, save through the repository and close the dialog with Yes.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    internal class ManagerCheckCounterDViewModel : BindableBase, IDialogAware
    {
        private readonly ISolratixRepo repo;
        private readonly IDialogService dialogService;
        private PersonelCounterDto counter;
        private int managerId;

        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand RejectCounterCommand { get; set; }
        public DelegateCommand<object> SetSummariesCommand { get; set; }

        public ObservableCollection<PersonelCounterItemDto> Turns { get; set; } = new();

        public ManagerCheckCounterDViewModel(ISolratixRepo repo, IDialogService dialogService)
        {
            this.repo = repo;
            this.dialogService = dialogService;
            SubmitCommand = new(Submit);
            SetSummariesCommand = new(SetSummaries);
            RejectCounterCommand = new(RejectCounter);
        }

        private void RejectCounter()
        {
            // The change is applied only when the confirmation returns Yes. Any other answer
            // leaves the counter untouched and the dialog open.
            dialogService.ShowMessageDialog("هشدار", "آیا از رد این کانتر مطمئن هستید؟", ButtonIcon.Stop, async (r) =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    counter.Report.ReportStatus = AkReportStatuses.Disapproved;
                    counter.Report.ManagerId = managerId;
                    counter.Report.ManagerResponseDate = DateTime.Now;
                    // The report's item list is rebuilt from the displayed items so their report
                    // entries are saved along with it.
                    counter.Report.ReportItems = counter.Items.Select(a => a.ReportItem).ToList();
                    counter.Report = await repo.UpdateCounter(counter.Report);
                    RequestClose.Invoke(new DialogResult(ButtonResult.Yes));
                }
            });
        }

        private void SetSummaries(object obj)
        {
            if (obj is null)
            {
                return;
            }

            // Null is ignored. Any other argument that is not a GridUnBoundRowEventsArgs throws on
            // this cast.
            GridUnBoundRowEventsArgs args = (GridUnBoundRowEventsArgs)obj;
        }

        private async void Submit()
        {
            counter.Report.ReportStatus = AkReportStatuses.Approved;
            counter.Report.ManagerResponseDate = DateTime.Now;
            counter.Report.ManagerId = managerId;
            counter.Report.ReportItems = counter.Items.Select(a => a.ReportItem).ToList();
            counter.Report = await repo.UpdateCounter(counter.Report);
            RequestClose.Invoke(new DialogResult(ButtonResult.Yes));
        }

        public string Title { get; } = "بررسی کانتر دریافت شده";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // The counter is dereferenced immediately below and later by Submit and RejectCounter,
            // so a null counter throws here.
            counter = parameters.GetValue<PersonelCounterDto>("counter");
            managerId = parameters.GetValue<int>("managerId");
            Turns.AddRange(counter.Items);
            Turns.Refresh();

        }
    }
}
