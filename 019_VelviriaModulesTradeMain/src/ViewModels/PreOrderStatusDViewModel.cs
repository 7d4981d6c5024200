/*
 * Read-only dialog view model. When opened with a "preOrderId" parameter, it fetches that
 * pre-order's result records from the sell service and appends them to Results for display. It has
 * no commands and does not raise RequestClose itself.
 */
using Velviria.Models.Dtos;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class PreOrderStatusDViewModel : BindableBase, IDialogAware
{
    private readonly ISellService sellService;
    public ObservableCollection<PreOrderResultDto> Results { get; set; } = new ObservableCollection<PreOrderResultDto>();

    public PreOrderStatusDViewModel(ISellService sellService)
    {
        this.sellService = sellService;
    }

    #region IDialogAware Implementation
    public string Title => "وضعیت پیش فاکتور";
    public event Action<IDialogResult> RequestClose;
    public bool CanCloseDialog() => true;
    public void OnDialogClosed()
    {
    }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        var preOrderId = parameters.GetValue<int>("preOrderId");
        // Results starts empty and fills only after the service call returns.
        Results.AddRange(await sellService.GetPreOrderResults(preOrderId));
    }
    #endregion IDialogAware Implementation
}
