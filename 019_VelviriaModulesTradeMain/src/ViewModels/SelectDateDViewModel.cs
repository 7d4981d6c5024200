using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Trade.Main.ViewModels;

// Asks for one date (opened with "date" and "subject"); Yes returns it under "date".
internal class SelectDateDViewModel : BindableBase, IDialogAware
{
    private DateTime date = DateTime.Today;
    private string subject;

    public SelectDateDViewModel()
    {
        SubmitCommand = new DelegateCommand(() =>
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, new DialogParameters { { "date", Date } })));
    }

    public DateTime Date { get => date; set => SetProperty(ref date, value); }
    public string Subject { get => subject; set => SetProperty(ref subject, value); }
    public DelegateCommand SubmitCommand { get; }
    public string Title => Subject ?? "انتخاب تاریخ";
    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog() => true;
    public void OnDialogClosed() { }
    public void OnDialogOpened(IDialogParameters parameters)
    {
        if (parameters.ContainsKey("date")) Date = parameters.GetValue<DateTime>("date");
        if (parameters.ContainsKey("subject")) Subject = parameters.GetValue<string>("subject");
    }
}
