/*
 * Backs a dialog that defines a new service or edits one passed in. OnDialogOpened loads the leaf
 * accounts and the units and, when a "service" parameter is present, copies its fields into the
 * bound properties. Submit checks that Name, Account and Unit are filled. It then either updates
 * the passed TrServices in place through productService or builds a new one with the next UId and
 * inserts it. After that it closes the dialog with ButtonResult.Yes and no parameters.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Repositories.Account.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class AddServiceDViewModel : BindableBase, IDialogAware
    {
        private AccountDto account;
        private readonly ISharedAccountRepository accountRepository;
        private readonly IProductService productService;
        private readonly IDialogService dialogService;
        private string name;
        private string taxCode;
        /// <summary>
        /// Non-null only in edit mode; its presence makes Submit update instead of insert.
        /// </summary>
        private TrServices editedService;
        private string subject;
        private string identifier;
        private TrUnits unit;
        public TrUnits Unit
        {
            get => unit;
            set => SetProperty(ref unit, value);
        }
        public string Identifier
        {
            get => identifier;
            set => SetProperty(ref identifier, value);
        }
        public string Subject
        {
            get => subject;
            set => SetProperty(ref subject, value);
        }

        public string Name
        {
            get => name;
            set
            {
                SetProperty(ref name, value);
            }
        }
        public string TaxCode
        {
            get => taxCode;
            set => SetProperty(ref taxCode, value);
        }

        public AccountDto Account
        {
            get => account;
            set => SetProperty(ref account, value);
        }

        public DelegateCommand SubmitCommand { get; set; }
        public ObservableCollection<AccountDto> Accounts { get; set; } = new ObservableCollection<AccountDto>();
        public ObservableCollection<TrUnits> Units { get; set; } = new ObservableCollection<TrUnits>();

        public AddServiceDViewModel(ISharedAccountRepository accountRepository, IProductService productService, IDialogService dialogService)
        {
            this.accountRepository = accountRepository;
            this.productService = productService;
            this.dialogService = dialogService;
            SubmitCommand = new DelegateCommand(Submit);
        }

        /// <summary>
        /// async void: a failed check shows a warning and leaves the dialog open, and the dialog
        /// closes only after the update or insert call has completed.
        /// </summary>
        private async void Submit()
        {
            if (string.IsNullOrEmpty(Name) || Account == null || Unit == null)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات خواسته شده را تکمیل کنید");
                return;
            }
            if (editedService != null)
            {
                editedService.Name = Name;
                editedService.TaxCode = TaxCode;
                // AccountId comes from the inner Account of the chosen AccountDto, not from the
                // DTO itself.
                editedService.AccountId = Account.Account.Id;
                editedService.Unit = Unit;
                editedService.Identifier = Identifier;
                editedService = await productService.UpdateService(editedService);
            }
            else
            {
                // The UId is fetched from GetLatestServiceUId while the new service is being
                // built, right before the insert.
                var newService = new TrServices()
                {
                    Name = Name,
                    TaxCode = TaxCode,
                    AccountId = Account.Account.Id,
                    UId = await productService.GetLatestServiceUId(),
                    Unit = Unit,
                    Identifier = Identifier,
                };
                newService = await productService.InsertService(newService);

            }
            RequestClose(new DialogResult(ButtonResult.Yes));

        }

        public string Title => "تعریف خدمت جدید";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            var accounts = await accountRepository.GetRawAccountsWithParent(true);
            // Only accounts without children are offered, sorted by their code, so only leaf
            // accounts can be picked.
            Accounts.AddRange(accounts.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));
            var units = await productService.GetUnits();
            Units.AddRange(units.Payload);
            Subject = "تعریف خدمت جدید";
            if (parameters.ContainsKey("service"))
            {
                editedService = parameters.GetValue<TrServices>("service");
                // First throws when the service's AccountId isn't among the leaf accounts; the
                // unit lookup uses FirstOrDefault and leaves Unit null when no UnitId matches,
                // which Submit then rejects.
                Account = Accounts.First(a => a.Account.Id == editedService.AccountId);
                Name = editedService.Name;
                TaxCode = editedService.TaxCode;
                Identifier = editedService.Identifier;
                Unit = Units.FirstOrDefault(a => a.Id == editedService.UnitId);
                Subject = "ویرایش خدمت";
            }

        }
    }
}
