/*
 * Backs a small dialog for defining a new customer by name, mobile and address. On submit, the
 * name must be present. A person record is then built with the name on its nested item and
 * inserted through the shared float service. The dialog closes with Yes and returns the stored
 * person under "person".
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class SimpleModernAddCustomerDViewModel : BindableBase, IDialogAware
    {
        private readonly IDialogService dialogService;
        private readonly ISharedFloatService floatService;
        private string name;
        private string mobile;
        private string address;

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }
        public string Mobile
        {
            get { return mobile; }
            set { SetProperty(ref mobile, value); }
        }
        public string Address
        {
            get { return address; }
            set { SetProperty(ref address, value); }
        }
        public DelegateCommand SubmitCommand { get; set; }

        public SimpleModernAddCustomerDViewModel(IDialogService dialogService, ISharedFloatService floatService)
        {
            this.dialogService = dialogService;
            this.floatService = floatService;
            SubmitCommand = new DelegateCommand(Submit);
        }

        /// <summary>
        /// A null or empty name shows a warning and keeps the dialog open. Mobile and address are
        /// optional and may be saved as null.
        /// </summary>
        private async void Submit()
        {
            if (string.IsNullOrEmpty(Name))
            {
                dialogService.ShowMessageDialog(Title: "هشدار", message: "وارد کردن نام مشتری ضروری است");
            }
            else
            {
                // The name lives on the nested FloatItems object, not on the person itself.
                var person = new FloatPersons()
                {
                    Address = Address,
                    Mobile = Mobile,
                    FloatItem = new FloatItems { Name = Name }
                };

                // The local is replaced by what InsertPerson returns, so the caller receives the
                // service's result rather than the object built above.
                person = await floatService.InsertPerson(person, 1);

                var p = new DialogParameters
                {
                    { "person", person }
                };
                // The caller reads the new customer from the "person" parameter of this Yes
                // result.
                RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, p));
            }
        }


        public string Title => "تعریف مشتری جدید";

        public event Action<IDialogResult>? RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        /// <summary>
        /// The dialog needs no input, so every field starts empty.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {

        }

    }
}
