// Stand-in for Prism (not served here): DialogService, which shows a registered dialog view in a window and hands its result to the callback.
using System.Windows;
using System.Windows.Data;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Services.Dialogs
{
    public class DialogService : IDialogService
    {
        private readonly IContainerExtension _container;

        public DialogService(IContainerExtension containerExtension) => _container = containerExtension;

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback) => ShowCore(name, parameters, callback, false);
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback) => ShowCore(name, parameters, callback, true);

        private void ShowCore(string name, IDialogParameters parameters, Action<IDialogResult> callback, bool modal)
        {
            var content = _container.Resolve(typeof(object), name) as FrameworkElement
                ?? throw new InvalidOperationException($"The dialog '{name}' must be a FrameworkElement.");
            ViewModelLocator.AutoWireIfNeeded(content);
            var viewModel = content.DataContext as IDialogAware
                ?? throw new InvalidOperationException($"The view model of dialog '{name}' must implement IDialogAware.");

            var window = new Window
            {
                Content = content,
                DataContext = viewModel,
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive),
            };
            window.WindowStartupLocation = window.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            window.SetBinding(Window.TitleProperty, new Binding(nameof(IDialogAware.Title)));

            IDialogResult result = null;
            Action<IDialogResult> requestClose = r => { result = r; window.Close(); };
            viewModel.RequestClose += requestClose;
            window.Closing += (s, e) => { if (!viewModel.CanCloseDialog()) e.Cancel = true; };
            window.Closed += (s, e) =>
            {
                viewModel.RequestClose -= requestClose;
                viewModel.OnDialogClosed();
                callback?.Invoke(result ?? new DialogResult());
                window.DataContext = null;
                window.Content = null;
            };

            viewModel.OnDialogOpened(parameters ?? new DialogParameters());
            if (modal) window.ShowDialog(); else window.Show();
        }
    }
}
