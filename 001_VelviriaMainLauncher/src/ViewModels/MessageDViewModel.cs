/*
 * Backs a Prism dialog that shows a title, a message and either one or two buttons, then closes
 * with a Yes, No or OK result. The caller passes the text, the button layout and optional button
 * captions as dialog parameters, and OnDialogOpened copies them into bindable properties. Setting
 * Buttons turns the enum into the IsSingle or IsTwo flag that the view can bind to. Each command
 * raises RequestClose with its own ButtonResult, and the caller reads that result when the dialog
 * closes.
 */
using Velviria.Libs.Core.Helpers;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace Velviria.Main.Launcher.ViewModels
{
    internal class MessageDViewModel : ViewModelBase, IDialogAware
    {
        public enum ButtonsType
        {
            Single,
            Two
        }

        public event Action<IDialogResult> RequestClose;

        private string titleMessage;
        private string message;
        private bool isSingle;
        private bool isTwo;
        /// <summary>
        /// Default captions for the two buttons. They are replaced only when the matching
        /// "yesOption" or "noOption" parameter is present.
        /// </summary>
        private string optionName = "بله";
        private string noOptionName = "انصراف";
        private ButtonsType buttons;

        public string NoOptionName
        {
            get { return noOptionName; }
            set { SetProperty(ref noOptionName, value); }
        }

        public string OptionName
        {
            get { return optionName; }
            set { SetProperty(ref optionName, value); }
        }


        public string TitleMessage
        {
            get => titleMessage;
            set => SetProperty(ref titleMessage, value);
        }

        public string Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }

        public bool IsSingle
        {
            get => isSingle;
            set => SetProperty(ref isSingle, value);
        }

        public bool IsTwo
        {
            get => isTwo;
            set => SetProperty(ref isTwo, value);
        }

        public ButtonsType Buttons
        {
            get => buttons;
            set
            {
                SetProperty(ref buttons, value);
                // Single sets IsSingle, and any other value sets IsTwo. The flag that is not
                // chosen is left unchanged here.
                if (value == ButtonsType.Single)
                    IsSingle = true;
                else
                    IsTwo = true;
            }
        }

        public DelegateCommand OkCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand YesCommand { get; set; }
        public override bool IsRepeat => true;

        public MessageDViewModel()
        {
            OkCommand = new DelegateCommand(Ok);
            CancelCommand = new DelegateCommand(Cancel);
            YesCommand = new DelegateCommand(Yes);
        }

        /// <summary>
        /// Each of these handlers closes the dialog through RequestClose, which the Prism dialog
        /// service subscribes to, and passes the ButtonResult the caller will test.
        /// </summary>
        private void Yes()
        {
            RequestClose.Invoke(new DialogResult(ButtonResult.Yes));
        }

        /// <summary>
        /// The cancel button reports ButtonResult.No rather than Cancel, so callers must test for
        /// No.
        /// </summary>
        private void Cancel()
        {
            RequestClose.Invoke(new DialogResult(ButtonResult.No));
        }

        private void Ok()
        {
            RequestClose.Invoke(new DialogResult(ButtonResult.OK));
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// The title, message and button layout are read without first checking that their keys
        /// exist.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            TitleMessage = parameters.GetValue<string>("messageTitle");
            Message = parameters.GetValue<string>("message");
            Buttons = parameters.GetValue<ButtonsType>("buttons");

            // The captions are overwritten only when their key is present, so the field defaults
            // stay in place otherwise.
            if (parameters.ContainsKey("yesOption"))
                OptionName = parameters.GetValue<string>("yesOption");

            if (parameters.ContainsKey("noOption"))
                NoOptionName = parameters.GetValue<string>("noOption");
        }
    }
}
