/*
 * Dialog that asks which factor groups to reorder (formal, informal or both) and calls the buy or
 * sell service to do it. The transaction type comes from the "txType" dialog parameter read in
 * OnDialogOpened, so it must be set before Submit runs. After the service call finishes, a message
 * is shown and the dialog closes with a Yes result.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.Windows.Shared;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Helpers;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Entities;
using System.Windows;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class ReOrderFactorsDViewModel : BindableBase, IDialogAware
{
    private bool isBusy;
    public bool IsBusy
    {
        get { return isBusy; }
        set { SetProperty(ref isBusy, value); }
    }
    
    public bool IncludeFormalFactors { get; set; }
    public bool IncludeInformalFactors { get; set; }

    private readonly IDialogService dialogService;
    private readonly IBuyService buyService;
    private readonly ISellService sellService;
    
    /// <summary>
    /// Set only from the dialog parameters. A value other than Buy or Sell makes Submit call
    /// neither service but still report success.
    /// </summary>
    private TransactionTypes txType;
    
    public ReOrderFactorsDViewModel(IDialogService dialogService, IBuyService buyService, ISellService sellService)
    {
        SubmitCommand = new DelegateCommand(Submit);
        
        this.dialogService = dialogService;
        this.buyService = buyService;
        this.sellService = sellService;
    }

    public DelegateCommand SubmitCommand { get; set; }
    
    private async void Submit()
    {
        // At least one of the two flags must be set before anything is sent.
        if (!IncludeFormalFactors && !IncludeInformalFactors)
        {
            dialogService.ShowMessageDialog("هشدار", "حداقل یکی از موارد باید انتخاب شود");
            return;
        }
        
        // IsBusy stays true for the whole awaited service call so the view can show progress.
        IsBusy = true;
        if (txType == TransactionTypes.Buy)
        {
            await buyService.ReOrderFactors(IncludeFormalFactors, IncludeInformalFactors);
        }

        if (txType == TransactionTypes.Sell)
        {
            await sellService.ReOredrFactors(IncludeFormalFactors, IncludeInformalFactors);
        }

        IsBusy = false;
        dialogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد");
            
        RequestClose.Invoke(new DialogResult(ButtonResult.Yes));
    }

    

    public string Title => "مرتب سازی فاکتورهای  خرید و فروش";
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
        txType = parameters.GetValue<TransactionTypes>("txType");
    }
}
