/*
 * Dialog that lets the user pick how a sales invoice is printed. OnDialogOpened takes isFactor and
 * subject from the caller for display, and PrintTypeCommand stores the chosen PrintTypes value.
 * The two close commands tell the caller whether to print: NextAndPrint closes with Yes and passes
 * printType, while Next closes with OK and no parameters.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;

namespace Velviria.Modules.Trade.Main.ViewModels;

class SellPrintTypeDViewModel : BindableBase, IDialogAware
{
    private string subject;
    private bool isFactor;

    public string Subject
    {
        get { return subject; }
        set { SetProperty(ref subject, value); }
    }

    public bool IsFactor
    {
        get { return isFactor; }
        set { SetProperty(ref isFactor, value); }
    }

    public PrintTypes PrintType { get; set; }

    public DelegateCommand<object>? PrintTypeCommand { get; set; }
    public DelegateCommand? NextCommand { get; set; }
    public DelegateCommand? NextAndPrintCommand { get; set; }

    public SellPrintTypeDViewModel()
    {
        PrintTypeCommand = new DelegateCommand<object>(SetPrintType);
        NextCommand = new DelegateCommand(Next);
        NextAndPrintCommand = new DelegateCommand(NextAndPrint);
    }

    private void NextAndPrint()
    {
        DialogParameters keyValues = new DialogParameters
        {
            { "printType", PrintType }
        };

        RequestClose.Invoke(new DialogResult(ButtonResult.Yes, keyValues));
    }

    private void Next()
    {
        RequestClose.Invoke(new DialogResult(ButtonResult.OK));
    }

    /// <summary>
    /// The command parameter is read as text, so "2" selects Formal by enum position. Non-numeric
    /// text falls back to Default, numbers outside 0 to 5 are cast unchecked, and a null parameter
    /// makes ToString throw.
    /// </summary>
    private void SetPrintType(object obj)
    {
        if (int.TryParse(obj.ToString(), out var typeNum))
        {
            PrintType = (PrintTypes)typeNum;
        }
        else
        {
            PrintType = PrintTypes.Default;
        }
    }

    public string Title => "چاپ فاکتور فروش";

    public event Action<IDialogResult>? RequestClose;

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        IsFactor = parameters.GetValue<bool>("isFactor");
        Subject = parameters.GetValue<string>("subject");
    }

    public enum PrintTypes
    { Default, Box, Formal, Barcode, A5, Specs }
}
