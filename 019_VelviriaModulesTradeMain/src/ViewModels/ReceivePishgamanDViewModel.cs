/*
 * Dialog that posts a date range to the invoice endpoint of a configured server. The two text
 * fields are parsed as Persian dates, converted to DateTime and sent as query parameters in a POST
 * request. The outcome, or the exception message, is shown in a message dialog. IsBusy blocks a
 * second submit and prevents the dialog from closing while the request runs.
 */
using System;
using System.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;
using PersianToolkit;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Shared;
using NumberToWordsLib;
using Prism.Regions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Core.Events;
using Velviria.Models.Helpers;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Entities;
using RestSharp;
using File = System.IO.File;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class ReceivePishgamanDViewModel : BindableBase, IDialogAware
{
    private string fromTime;
    public string FromTime
    {
        get { return fromTime; }
        set { SetProperty(ref fromTime, value); }
    }
    
    private string untilTime;
    public string UntilTime
    {
        get { return untilTime; }
        set { SetProperty(ref untilTime, value); }
    }

    
    public DelegateCommand SubmitCommand { get; set; }

    private readonly IDialogService dialogService;


    private bool isBusy;
    
    public bool IsBusy
    {
        get { return isBusy; }
        set { SetProperty( ref isBusy, value); }
    }

    public ReceivePishgamanDViewModel(IDialogService dialogService)
    {
        // Defaults to the last seven days, formatted with the current culture's short date
        // pattern.
        FromTime = DateTime.Now.AddDays(-7).ToShortDateString();
        UntilTime = DateTime.Now.ToShortDateString();
        SubmitCommand = new DelegateCommand(Submit);
        
        this.dialogService = dialogService;
    }

    private async void Submit()
    {
        // Rejects a new submit while a request is still running instead of starting a second one.
        if (IsBusy)
        {
            dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا تا دریافت پاسخ منتظر بمانید");
            return;
        }

        IsBusy = true;

        DateTime? fromTime;
        DateTime? untilTime;
        
        // A parse failure shows a warning and clears IsBusy before returning, because the finally
        // block below does not cover this path.
        try
        {
            fromTime = PersianDateTime.Parse(FromTime).ToDateTime();
            untilTime = PersianDateTime.Parse(UntilTime).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
            IsBusy = false;
            return;
        }
        
        // The server address comes from the PishgamanServerUrl app setting, with a local fallback
        // when the key is absent.
        var client = new RestClient(System.Configuration.ConfigurationManager.AppSettings["PishgamanServerUrl"] ?? "http://127.0.0.1:5892");
        // Year, month and day are written without zero padding, so month 3 and day 7 become 3-7
        // after the year.
        var request = new RestRequest($"invoice?from={fromTime.Value.Year}-{fromTime.Value.Month}-{fromTime.Value.Day}&until={untilTime.Value.Year}-{untilTime.Value.Month}-{untilTime.Value.Day}");
        
        try
        {
            await client.PostAsync(request);
            
            dialogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد");
        }
        catch (Exception ex)
        {
            dialogService.ShowMessageDialog("هشدار", ex.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }

    public string Title => "دریافت فاکتورهای پیام گستر";
    public event Action<IDialogResult> RequestClose;
    public bool CanCloseDialog()
    {
        return !IsBusy;
    }

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
    }
}
