// Stand-in for Prism (not served here): dialog contracts and data (IDialogAware, IDialogService, DialogParameters, DialogResult, ButtonResult).
using Prism.Common;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult { Abort = 3, Cancel = 2, Ignore = 5, No = 7, None = 0, OK = 1, Retry = 4, Yes = 6 }

    public interface IDialogParameters
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        int Count { get; }
        IEnumerable<string> Keys { get; }
        T GetValue<T>(string key);
        IEnumerable<T> GetValues<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public class DialogParameters : ParametersBase, IDialogParameters { }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }
        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult() { }
        public DialogResult(ButtonResult result) => Result = result;
        public DialogResult(ButtonResult result, IDialogParameters parameters) { Result = result; Parameters = parameters; }

        public IDialogParameters Parameters { get; private set; } = new DialogParameters();
        public ButtonResult Result { get; private set; } = ButtonResult.None;
    }

    public interface IDialogAware
    {
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
        string Title { get; }
        event Action<IDialogResult> RequestClose;
    }

    public interface IDialogService
    {
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public static class IDialogServiceExtensions
    {
        public static void Show(this IDialogService dialogService, string name) => dialogService.Show(name, new DialogParameters(), null);
        public static void Show(this IDialogService dialogService, string name, Action<IDialogResult> callback) => dialogService.Show(name, new DialogParameters(), callback);
        public static void ShowDialog(this IDialogService dialogService, string name) => dialogService.ShowDialog(name, new DialogParameters(), null);
        public static void ShowDialog(this IDialogService dialogService, string name, Action<IDialogResult> callback) => dialogService.ShowDialog(name, new DialogParameters(), callback);
        public static void ShowDialog(this IDialogService dialogService, string name, IDialogParameters parameters) => dialogService.ShowDialog(name, parameters, null);
    }
}
