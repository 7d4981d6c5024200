/*
 * Collects one date as text in a dialog and parses it with PersianDateTime when the user submits.
 * On success the dialog closes with OK, returning the parsed DateTime under the key "date". If
 * parsing fails, a warning is shown and the dialog stays open.
 */
using Velviria.Libs.Core.Extensions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;

namespace Velviria.Modules.Exchequer.ViewModels;

internal class OwdatChequeDViewModel : BindableBase, IDialogAware
{
    /// <summary>
    /// Starts as today's date in the current culture's short format, and this is the text Submit
    /// parses.
    /// </summary>
    private string date = DateTime.Now.ToShortDateString();

    public string Date
    {
        get { return date; }
        set { SetProperty(ref date, value); }
    }

    public string Title => "عودت چک";

    public event Action<IDialogResult>? RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public DelegateCommand SubmitCommand { get; set; }

    private readonly IDialogService dialogService;

    public OwdatChequeDViewModel(IDialogService dialogService)
    {
        this.dialogService = dialogService;
        SubmitCommand = new DelegateCommand(Submit);
    }

    private void Submit()
    {
        DateTime farDate;
        try
        {
            // Any exception from parsing or conversion is caught below and turned into a warning,
            // so nothing propagates to the caller.
            farDate = PersianDateTime.Parse(Date).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
            return;
        }

        var dialogParams = new DialogParameters()
        {
            { "date", farDate},
        };

        // The "date" key and its DateTime value must match what the opener reads, as
        // PaidChequesViewModel.Owdat does with GetValue<DateTime>("date").
        RequestClose?.Invoke(new DialogResult(ButtonResult.OK, dialogParams));
    }

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
    }
}
