/*
 * Keeps a list of cheques that have no PersonId, loaded from the exchequer service on the first
 * navigation. New rows arrive through the ReceiveEvent subscription, not through Add directly. Add
 * and Edit open AddReceiveDView with isFP set to true. Edit and Remove refuse any cheque whose
 * status history holds more than one entry. Remove deletes a cheque through the service and then
 * from the list, after the user confirms.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Velviria.Modules.Exchequer.Events;
using Velviria.Modules.Exchequer.Views;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Exchequer.ViewModels;

internal class FPChequesViewModel : ViewModelBase, INavigationAware
{
    public ObservableCollection<ChequeDto> Cheques { get; set; } = new();
    private ChequeDto _Cheque;
    public ChequeDto Cheque
    {
        get => _Cheque;
        set => SetProperty(ref _Cheque, value);
    }
    public DelegateCommand AddCommand { get; set; }
    public DelegateCommand<ChequeDto> EditCommand { get; set; }
    public DelegateCommand<ChequeDto> RemoveCommand { get; set; }
    public DelegateCommand<object> SetSummariesCommand { get; set; }
    private bool loaded = false;
    private readonly IExchequerService exchequerService;
    private readonly IDialogService dialogService;
    private readonly IEventAggregator eventAggregator;

    public FPChequesViewModel(IExchequerService exchequerService, 
        IDialogService dialogService, 
        IEventAggregator eventAggregator)
    {
        Title = "چک های اول دوره";
        AddCommand = new DelegateCommand(Add);
        EditCommand = new DelegateCommand<ChequeDto>(Edit);
        RemoveCommand = new DelegateCommand<ChequeDto>(Remove);
        this.exchequerService = exchequerService;
        this.dialogService = dialogService;
        this.eventAggregator = eventAggregator;
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
        // The subscription is made in the constructor, so events handled while this instance lives
        // append to Cheques.
        eventAggregator.GetEvent<ReceiveEvent>().Subscribe(HandleAddCheuqe);
    }

    private void SetSummaries(object obj)
    {
        // The argument is cast without a null check. Every column is marked handled, but only the
        // Cheque.Price column gets a value, the n0-formatted total of all listed cheques.
        var e = (GridUnBoundRowEventsArgs)obj;
        if (e.Column.MappingName == "Cheque.Price")
        {
            e.Value = $"{Cheques.Sum(a => a.Cheque.Price):n0}";
        }
        e.Handled = true;
    }

    private void Remove(ChequeDto obj)
    {
        if (obj == null) return;
        // A single status entry is allowed. Two or more mean the cheque has already changed
        // status, so it is locked against edit and removal.
        if (obj.Cheque.ChequeStatuses.Count > 1)
        {
            dialogService.ShowMessageDialog("هشدار", "امکان حذف یا ویرایش چک های تغییر وضعیت داده شده وجود ندارد", MessageButton.OK);
            return;
        }
        dialogService.ShowMessageDialog("هشدار", "آیا از حذف این چک اطمینان دارید؟", MessageButton.OKCancel, async r =>
        {
            // The cheque is deleted through the service before it leaves the list, and only when
            // the result is Yes.
            if (r.Result == ButtonResult.Yes)
            {
                await exchequerService.RemoveCheque(obj.Cheque);
                Cheques.Remove(obj);
            }
        });
    }

    private void Edit(ChequeDto obj)
    {
        if (obj == null) return;
        if (obj.Cheque.ChequeStatuses.Count > 1)
        {
            dialogService.ShowMessageDialog("هشدار", "امکان حذف یا ویرایش چک های تغییر وضعیت داده شده وجود ندارد", MessageButton.OK);
            return;
        }
        var parameters = new DialogParameters
        {
            {"cheque", obj.Cheque},
            {"isFP", true}
        };
        dialogService.ShowDialog(nameof(AddReceiveDView), parameters, r =>
        {
            // On OK the returned cheque is wrapped in a new ChequeDto, and NotifyItemUpdated is
            // given both the old and the new item.
            if (r.Result == ButtonResult.OK)
            {
                var c = new ChequeDto()
                {
                    Cheque = r.Parameters.GetValue<ExCheques>("cheque")
                };
                Cheques.NotifyItemUpdated(obj, c);
            }
        });
    }

    /// <summary>
    /// Ignores a null article and any article without a cheque, so only cheque receipts become
    /// rows.
    /// </summary>
    private void HandleAddCheuqe(ExReceiveArticles obj)
    {
        if (obj != null && obj.Cheque != null)
        {
            Cheques.Add(new ChequeDto()
            {
                Cheque = obj.Cheque,
            });
        }
    }

    private void Add()
    {
        var parameters = new DialogParameters();
        parameters.Add("isFP", true);
        // No callback is passed. Rows for new cheques come in through HandleAddCheuqe when a
        // ReceiveEvent arrives.
        dialogService.ShowDialog(nameof(AddReceiveDView), parameters, null);
    }

    public override bool IsRepeat => false;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (!loaded)
        {
            // The null request is cast to ExFindRequest to pick that GetCheques overload. Only
            // cheques with no PersonId are kept.
            Cheques.AddRange((await exchequerService.GetCheques((ExFindRequest)null)).Where(a => !a.Cheque.PersonId.HasValue));
            Cheques.Refresh();
            loaded = true;
        }
    }
}
