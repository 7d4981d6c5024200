/*
 * Read-only dialog that lists the results of a buy request, identified by the "requestId" dialog
 * parameter. Loading runs on a separate thread so that opening the dialog does not wait for the
 * service call.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.Windows.Shared;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Helpers;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Entities;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class RequestStatusDViewModel : BindableBase, IDialogAware
{
    public ObservableCollection<BuyRequestResultDto> Results { get; set; } = new ObservableCollection<BuyRequestResultDto>();
    
    private readonly IBuyService buyService;
    
    public RequestStatusDViewModel(IBuyService buyService)
    {
        this.buyService = buyService;
    }
    
    public string Title => "وضعیت درخواست";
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
        var requestId = parameters.GetValue<int>("requestId");
        // Exceptions from loading are swallowed here, since an unhandled exception on a plain
        // thread would end the process.
        var initThread = new System.Threading.Thread(() =>
        {
            try
            {
                RunBackgroundInitializations(requestId);
            }
            catch (Exception)
            {
                // The list stays empty when the results cannot be loaded.
            }
        });
        initThread.Start();
    }
    
    private void RunBackgroundInitializations(int requestId)
    {
        var results = buyService.GetBuyRequestResults(requestId);
        // The ObservableCollection is bound to the view, so the items are added on the UI thread
        // through the dispatcher. Invoke blocks the worker thread until they are added.
        Application.Current.Dispatcher.Invoke(() => 
        {
            Results.AddRange(results);
        });
    }
}
