using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Main.Launcher.ViewModels
{
    // The activation dialog the shell opens while CheckVersion fails. It activates nothing itself: on
    // close the shell checks the activation again and shuts down if it still fails.
    internal class AuthDViewModel : BindableBase, IDialogAware
    {
        public string Title => "فعال سازی نرم افزار";

        public string Message => "این نرم افزار روی این رایانه فعال نشده است. برای فعال سازی با پشتیبانی تماس بگیرید.";

        public DelegateCommand CloseCommand { get; }

        public event Action<IDialogResult> RequestClose;

        public AuthDViewModel()
        {
            CloseCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel)));
        }

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        public void OnDialogOpened(IDialogParameters parameters) { }
    }
}
