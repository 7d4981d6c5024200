/*
 * Prism dialog view model that works as a numeric keypad: command parameters add digits to the
 * Number string, Remove drops the last one, Clean resets it, and Submit closes the dialog with a
 * Yes result. Number always holds at least one character, and "0" stands for no input yet.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class NumberDViewModel : BindableBase, IDialogAware
    {
        private string number = 0.ToString();

        public string Number
        {
            get { return number; }
            set { SetProperty(ref number, value); }
        }

        public NumberDViewModel()
        {
            RemoveCommand = new DelegateCommand(Remove);
            SelectNumberCommand = new DelegateCommand<object>(SelectNumber);
            CleanCommand = new DelegateCommand(Clean);
            SubmitCommand = new DelegateCommand(Submit);
        }

        private void Submit()
        {
            // If parsing fails, for example on a value beyond the int range, the dialog simply
            // stays open.
            if (int.TryParse(this.Number, out var num))
            {
                var para = new DialogParameters();
                // The caller reads the entered integer back under the "num" key.
                para.Add("num", num);
                RequestClose.Invoke(new DialogResult(ButtonResult.Yes, para));
            }
        }

        private void Clean()
        {
            this.Number = 0.ToString();
        }

        private void SelectNumber(object obj)
        {
            // Parameters that do not parse as integers are ignored. A leading "0" is replaced
            // rather than extended: "0" plus 7 gives "7", then 3 gives "73".
            if (int.TryParse(obj.ToString(), out var num))
            {
                if (Number == "0")
                    Number = num.ToString();
                else
                    Number += num.ToString();
            }
        }

        private void Remove()
        {
            if (Number != 0.ToString())
            {
                Number = Number.Substring(0, Number.Length - 1);
                // Trimming "7" leaves an empty string, so it falls back to "0".
                if (Number.Length == 0)
                    Number = "0";
            }
        }

        #region Dialog
        public string Title => "انتخاب عدد";
        #endregion



        public DelegateCommand<object> SelectNumberCommand { get; set; }
        public DelegateCommand RemoveCommand { get; set; }
        public DelegateCommand CleanCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            // Closing is never blocked.
            return true;
        }

        public void OnDialogClosed()
        {

        }

        public void OnDialogOpened(IDialogParameters parameters)
        {

        }
    }
}
