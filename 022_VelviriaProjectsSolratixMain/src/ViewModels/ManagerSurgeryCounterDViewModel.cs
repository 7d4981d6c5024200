/*
 * Drives the dialog where a manager reviews a surgery counter. OnDialogOpened takes the counter
 * and the manager id from the dialog parameters and lists the counter's items. Submit then
 * approves the counter directly, while RejectCounter rejects it only after a Yes/No confirmation.
 * Both paths set the status, manager id and response time, copy each item's CounterItem back onto
 * the counter entity, save it through the repository and close the dialog with Yes.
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

namespace Velviria.Projects.Solratix.Main.ViewModels;

internal class ManagerSurgeryCounterDViewModel : BindableBase, IDialogAware
{
    private readonly ISolratixRepo repo;
    private readonly IDialogService dialogService;
    private SurgeryCounterDto counter;
    private int managerId;
    public ObservableCollection<SurgeryCounterItemDto> PreSurgeryTasks { get; set; } = new();
    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand RejectCounterCommand { get; set; }
    public DelegateCommand<object> SetSummariesCommand { get; set; }
    public ManagerSurgeryCounterDViewModel(ISolratixRepo repo, IDialogService dialogService)
    {
        this.repo = repo;
        this.dialogService = dialogService;
        SubmitCommand = new DelegateCommand(Submit);
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
        RejectCounterCommand = new DelegateCommand(RejectCounter);
    }

    private void RejectCounter()
    {
        dialogService.ShowMessageDialog("هشدار", "آیا از رد این کانتر مطمئن هستید؟", Libs.Core.Events.MessageTypes.YesNo, async r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                counter.Counter.CounterStatus = AkReportStatuses.Rejected;
                counter.Counter.ManagerId = managerId;
                counter.Counter.ManagerResponseDate = DateTime.Now;
                // The entity's item list is rebuilt from the displayed wrappers before saving, so
                // the saved counter carries each wrapper's current CounterItem. The repository's
                // returned counter then replaces the local one.
                counter.Counter.CounterItems = counter.CounterItems.Select(a => a.CounterItem).ToList();
                counter.Counter = await repo.UpdateSurgeryCounter(counter.Counter);

                RequestClose?.Invoke(new DialogResult(ButtonResult.Yes));
            }
        });
    }

    private void SetSummaries(object obj)
    {
        if (obj == null)
            return;

        _ = (GridUnBoundRowEventsArgs)obj;
    }
    /// <summary>
    /// Approves without any confirmation prompt, unlike RejectCounter, then closes with Yes so the
    /// caller can react to the change.
    /// </summary>
    private async void Submit()
    {
        counter.Counter.CounterStatus = AkReportStatuses.Approved;
        counter.Counter.ManagerResponseDate = DateTime.Now;
        counter.Counter.ManagerId = managerId;
        counter.Counter.CounterItems = counter.CounterItems.Select(a => a.CounterItem).ToList();
        counter.Counter = await repo.UpdateSurgeryCounter(counter.Counter);

        RequestClose?.Invoke(new DialogResult(ButtonResult.Yes));
    }

    public string Title => "بررسی کانتر دریافت شده";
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
        // Both values come from the caller's dialog parameters. The items are appended to
        // PreSurgeryTasks, which is empty in a new instance, and Refresh is then called on the
        // collection.
        counter = parameters.GetValue<SurgeryCounterDto>("counter");
        managerId = parameters.GetValue<int>("managerId");

        PreSurgeryTasks.AddRange(counter.CounterItems);
        PreSurgeryTasks.Refresh();
    }
}
