using Prism.Services.Dialogs;

namespace Velviria.Libs.Core.Extensions
{
    // Opens the shell's shared message dialog ("MessageDView", registered by the launcher) and hands
    // its result to the callback. The dialog reads "messageTitle", "message", "buttons" (Single or Two)
    // and the optional captions "yesOption" and "noOption". A button kind whose value is not zero asks a
    // question (two buttons, Yes/No); zero shows a single OK button.
    public static class DialogServiceExtensions
    {
        public const string MessageDialogName = "MessageDView";

        public static void ShowMessageDialog(this IDialogService dialogService, string Title, string message)
            => Show(dialogService, Title, message, false, null, null, null);

        public static void ShowMessageDialog(this IDialogService dialogService, string title, string message, int buttons = 0,
            Action<IDialogResult> callback = null, string yesOption = null, string noOption = null)
            => Show(dialogService, title, message, buttons != 0, callback, yesOption, noOption);

        public static void ShowMessageDialog(this IDialogService dialogService, string title, string message, Action<IDialogResult> OnClose,
            bool yesNoButtonType = false)
            => Show(dialogService, title, message, yesNoButtonType, OnClose, null, null);

        public static void ShowMessageDialog<TButtons>(this IDialogService dialogService, string title, string message, TButtons buttons,
            Action<IDialogResult> callback = null, string yesOption = null, string noOption = null) where TButtons : struct, Enum
            => Show(dialogService, title, message, IsQuestion(buttons), callback, yesOption, noOption);

        public static void ShowMessageDialog(this IDialogService dialogService, string title, string message, MessageButton messageButton,
            Action<IDialogResult> callback = null, string yesOption = null, string noOption = null)
            => Show(dialogService, title, message, IsQuestion(messageButton), callback, yesOption, noOption);

        public static void ShowMessageDialog(this IDialogService dialogService, string title, string message, ButtonsType type,
            Action<IDialogResult> callback = null, string yesOption = null, string noOption = null)
            => Show(dialogService, title, message, IsQuestion(type), callback, yesOption, noOption);

        public static void ShowMessageDialog(this IDialogService dialogService, string title, string message, ErrorButtons errorButton,
            Action<IDialogResult> callback = null)
            => Show(dialogService, title, message, IsQuestion(errorButton), callback, null, null);

        public static void ShowMessageDialog(this IDialogService dialogService, string title, string message, ButtonDialog buttons,
            Action<IDialogResult> callback = null, string buttonContentLeft = null, string buttonContentRight = null)
            => Show(dialogService, title, message, IsQuestion(buttons), callback, buttonContentLeft, buttonContentRight);

        private static bool IsQuestion<TButtons>(TButtons buttons) where TButtons : struct, Enum => Convert.ToInt64(buttons) != 0;

        private static void Show(IDialogService dialogService, string title, string message, bool twoButtons,
            Action<IDialogResult> callback, string yesOption, string noOption)
        {
            var parameters = new DialogParameters
            {
                { "messageTitle", title },
                { "message", message },
                { "buttons", twoButtons ? "Two" : "Single" },
            };
            if (yesOption != null) parameters.Add("yesOption", yesOption);
            if (noOption != null) parameters.Add("noOption", noOption);
            dialogService.ShowDialog(MessageDialogName, parameters, r => callback?.Invoke(r));
        }
    }

    // The button kinds the callers name; each has its one-button member at 0 and its question members above.
    public enum MessageDialogButtons { Ok = 0, YesNo = 1 }
    public enum MessageButtons { OK = 0, YesNo = 1 }
    public enum MessageButton { OK = 0, OKCancel = 1, YesNo = 2 }
    public enum MessageDialogType { Ok = 0, YesNo = 1 }
    public enum MessageDialogTypes { YesNo = 1, ConfirmInfo = 2 }
    public enum MessageTypes { Error = 0, Question = 1 }
    public enum MessageDialogButtonType { YesNo = 1 }
    public enum MessageBoxDButton { YesNo = 1 }
    public enum MessagesButton { OkCancel = 1 }
    public enum DialogButton { OKCancel = 1, YESNO = 2 }
    public enum DialogButtons { YesNo = 1 }
    public enum ConversationButton { YesNo = 1 }
    public enum ButtonsType { YesNo = 1 }
    public enum ButtonType { YesNo = 1 }
    public enum ButtonTypes { YesNo = 1 }
    public enum ButtonMode { YesNo = 1 }
    public enum ButtonSet { YesNo = 1 }
    public enum ButtonDialog { YesNo = 1 }
    public enum ButtonOptions { Ok = 0 }
    public enum ButtonIcon { Stop = 1 }
    public enum ErrorButtons { OK = 0 }

    public static class DialogResultEnums
    {
        [Flags]
        public enum StyleOptions { Y = 1, N = 2 }
    }
}
