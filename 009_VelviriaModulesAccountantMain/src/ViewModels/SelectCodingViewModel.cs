/*
 * Backs a screen where the user assigns one account to each of 29 fixed roles, each role named by
 * a SelectedAccountTypes value, and saves those assignments through IAccountService. When
 * navigated to, it loads the account list, keeps only accounts without children, sorted by code,
 * as the choices. It then reads the saved assignments and sets each role property to a new
 * AccountDto built from them. The submit command reads the same 29 properties back into
 * AccSelectedAccounts records, sends them in one call and reports the outcome in a dialog. The
 * pairing of property and role is written out twice, in Submit and in OnNavigatedTo, so any added,
 * removed or renamed role must change in both places.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Services.Dialogs;
using Velviria.Models.Entities;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Enums.Entities;
using SelectedAccountTypes = Velviria.Models.Enums.Entities.SelectedAccountTypes;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    /// <summary>
    /// View model for the role-to-account screen; as an INavigationAware view model it receives
    /// Prism navigation callbacks, and its only data load happens in OnNavigatedTo.
    /// </summary>
    internal class SelectCodingViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Used both to read the account list and saved assignments on navigation and to write
        /// assignments on submit.
        /// </summary>
        private readonly IAccountService accountService;
        /// <summary>
        /// Only used to show the result message after a submit.
        /// </summary>
        private readonly IDialogService dialogService;

        /// <summary>
        /// Backing fields for the role properties below; each field stays null until OnNavigatedTo
        /// runs, after which it always holds a non-null AccountDto, even for roles with no saved
        /// account.
        /// </summary>
        private AccountDto supplierAccount;
        private AccountDto officialCustomerAccount;
        private AccountDto unofficialCustomerAccount;

        /// <summary>
        /// Backs EndPriceAccount, which Submit sends and OnNavigatedTo reloads under
        /// SelectedAccountTypes.EndPriceCoding.
        /// </summary>
        private AccountDto endPriceAccount;

        /// <summary>
        /// Buy and sell roles; each field pairs with exactly one SelectedAccountTypes value in
        /// Submit and again in OnNavigatedTo.
        /// </summary>
        private AccountDto warehouseAccount;
        private AccountDto buyCostAccount;
        private AccountDto sellCostAccount;
        private AccountDto buyDiscountAccount;
        private AccountDto sellDiscountAccount;
        private AccountDto buyTaxAccount;
        private AccountDto sellTaxAccount;
        private AccountDto buyExtraAccount;
        private AccountDto sellExtraAccount;
        private AccountDto sellOfficialAccount;
        private AccountDto sellUnofficialAccount;
        private AccountDto sellBackOfficialAccount;
        private AccountDto sellBackUnofficialAccount;


        /// <summary>
        /// Roles whose properties start with Ex; they pair with SelectedAccountTypes values that
        /// start with Ex in the same way as the other roles.
        /// </summary>
        private AccountDto exReceivableAccount;
        private AccountDto exCashAccount;
        private AccountDto exReceiveChequeAccount;
        private AccountDto exPayChequeAccount;
        private AccountDto exVagozariAccount;
        private AccountDto exEntezamiAccount;
        private AccountDto exGiftAccount;
        private AccountDto exFPAccount;
        private AccountDto exEshantionAccount;
        private AccountDto exDiscountAccount;
        private AccountDto exNesieAccount;
        private AccountDto exBackAccount;

        /// <summary>
        /// Each role property's setter goes through SetProperty, so a view bound to it is told when
        /// OnNavigatedTo replaces the value or the user picks another account.
        /// </summary>
        public AccountDto ExReceivableAccount
        {
            get => exReceivableAccount;
            set => SetProperty(ref exReceivableAccount, value);
        }

        public AccountDto ExCashAccount
        {
            get => exCashAccount;
            set => SetProperty(ref exCashAccount, value);
        }

        public AccountDto ExReceiveChequeAccount
        {
            get => exReceiveChequeAccount;
            set => SetProperty(ref exReceiveChequeAccount, value);
        }

        public AccountDto ExPayChequeAccount
        {
            get => exPayChequeAccount;
            set => SetProperty(ref exPayChequeAccount, value);
        }

        /// <summary>
        /// This property is sent and reloaded under SelectedAccountTypes.ExPayRecieveCoding rather
        /// than a value named after it, so keep that pairing in both Submit and OnNavigatedTo when
        /// editing either.
        /// </summary>
        public AccountDto ExVagozariAccount
        {
            get => exVagozariAccount;
            set => SetProperty(ref exVagozariAccount, value);
        }

        public AccountDto ExEntezamiAccount
        {
            get => exEntezamiAccount;
            set => SetProperty(ref exEntezamiAccount, value);
        }

        public AccountDto ExGiftAccount
        {
            get => exGiftAccount;
            set => SetProperty(ref exGiftAccount, value);
        }

        public AccountDto ExFPAccount
        {
            get => exFPAccount;
            set => SetProperty(ref exFPAccount, value);
        }
        public AccountDto ExEshantionAccount
        {
            get => exEshantionAccount;
            set => SetProperty(ref exEshantionAccount, value);
        }

        public AccountDto ExDiscountAccount
        {
            get => exDiscountAccount;
            set => SetProperty(ref exDiscountAccount, value);
        }

        public AccountDto ExNesieAccount
        {
            get => exNesieAccount;
            set => SetProperty(ref exNesieAccount, value);
        }

        public AccountDto ExBackAccount
        {
            get => exBackAccount;
            set => SetProperty(ref exBackAccount, value);
        }

        /// <summary>
        /// Sent and reloaded under SelectedAccountTypes.SupplierAccountCoding.
        /// </summary>
        public AccountDto SupplierAccount
        {
            get => supplierAccount;
            set => SetProperty(ref supplierAccount, value);
        }

        public AccountDto OfficialCustomerAccount
        {
            get => officialCustomerAccount;
            set => SetProperty(ref officialCustomerAccount, value);
        }

        public AccountDto UnofficialCustomerAccount
        {
            get => unofficialCustomerAccount;
            set => SetProperty(ref unofficialCustomerAccount, value);
        }
        public AccountDto WarehouseAccount
        {
            get => warehouseAccount;
            set => SetProperty(ref warehouseAccount, value);
        }

        public AccountDto BuyCostAccount
        {
            get => buyCostAccount;
            set => SetProperty(ref buyCostAccount, value);
        }

        public AccountDto SellCostAccount
        {
            get => sellCostAccount;
            set => SetProperty(ref sellCostAccount, value);
        }

        public AccountDto BuyDiscountAccount
        {
            get => buyDiscountAccount;
            set => SetProperty(ref buyDiscountAccount, value);
        }

        /// <summary>
        /// Declared between the buy and sell discount roles, and sent in that same position in
        /// Submit, under EndPriceCoding.
        /// </summary>
        public AccountDto EndPriceAccount
        {
            get => endPriceAccount;
            set => SetProperty(ref endPriceAccount, value);
        }

        public AccountDto SellDiscountAccount
        {
            get => sellDiscountAccount;
            set => SetProperty(ref sellDiscountAccount, value);
        }

        public AccountDto BuyTaxAccount
        {
            get => buyTaxAccount;
            set => SetProperty(ref buyTaxAccount, value);
        }

        public AccountDto SellTaxAccount
        {
            get => sellTaxAccount;
            set => SetProperty(ref sellTaxAccount, value);
        }

        public AccountDto BuyExtraAccount
        {
            get => buyExtraAccount;
            set => SetProperty(ref buyExtraAccount, value);
        }

        public AccountDto SellExtraAccount
        {
            get => sellExtraAccount;
            set => SetProperty(ref sellExtraAccount, value);
        }
        public AccountDto SellOfficialAccount
        {
            get => sellOfficialAccount;
            set => SetProperty(ref sellOfficialAccount, value);
        }
        public AccountDto SellUnofficialAccount
        {
            get => sellUnofficialAccount;
            set => SetProperty(ref sellUnofficialAccount, value);
        }
        public AccountDto SellBackOfficialAccount
        {
            get => sellBackOfficialAccount;
            set => SetProperty(ref sellBackOfficialAccount, value);
        }
        public AccountDto SellBackUnofficialAccount
        {
            get => sellBackUnofficialAccount;
            set => SetProperty(ref sellBackUnofficialAccount, value);
        }

        /// <summary>
        /// Created in the constructor with no can-execute check, so it stays enabled and runs
        /// Submit each time it is invoked.
        /// </summary>
        public DelegateCommand SubmitCommand { get; set; }
        /// <summary>
        /// The choice list for every role; it is initialized inline so bindings never see null, and
        /// OnNavigatedTo refills it in place on each navigation.
        /// </summary>
        public ObservableCollection<AccountDto> Accounts { get; set; } = new ObservableCollection<AccountDto>();
        /// <summary>
        /// Both services come from the container; the constructor only stores them, sets the title
        /// and wires the command, with no data loading.
        /// </summary>
        public SelectCodingViewModel(IAccountService accountService, IDialogService dialogService)
        {
            // The title comes from ViewModelBase and is set once here; it does not change on
            // navigation.
            Title = "کدینگ های منتخب";
            this.accountService = accountService;
            this.dialogService = dialogService;
            SubmitCommand = new DelegateCommand(Submit);
        }

        /// <summary>
        /// Sends the current assignment of all 29 roles to the service in one call and shows either
        /// a confirmation or the service's message.
        /// </summary>
        private void Submit()
        {
            // Every role gets an entry, including roles the user left empty. Because of the
            // null-conditional reads, an empty role is still sent with Account null. For example,
            // if BuyTaxAccount is null, or its Account is null, the list still holds an entry with
            // Account null and SelectedAccountType BuyTaxCoding. The shown code does not show what
            // the service does with such entries.
            var selectedAccounts = new List<AccSelectedAccounts>()
            {
                new AccSelectedAccounts(){Account =ExReceivableAccount?.Account,SelectedAccountType = SelectedAccountTypes.ExReceiveCoding},
                new AccSelectedAccounts(){Account =ExCashAccount?.Account,SelectedAccountType = SelectedAccountTypes.ExCashCoding},
                new AccSelectedAccounts(){Account =ExReceiveChequeAccount?.Account,SelectedAccountType = SelectedAccountTypes.ExReceiveChequeCoding},
                new AccSelectedAccounts(){Account =ExPayChequeAccount?.Account,SelectedAccountType = SelectedAccountTypes.ExPayChequeCoding},
                new AccSelectedAccounts(){Account =ExVagozariAccount?.Account,SelectedAccountType = SelectedAccountTypes.ExPayRecieveCoding},
                new AccSelectedAccounts(){Account =ExEntezamiAccount?.Account,SelectedAccountType = SelectedAccountTypes.ExEntezamiCoding},
                new AccSelectedAccounts(){Account =ExGiftAccount?.Account,SelectedAccountType = SelectedAccountTypes.ExGiftCoding},
                new AccSelectedAccounts(){Account =ExFPAccount?.Account,SelectedAccountType = SelectedAccountTypes.ExFPCoding},
                new AccSelectedAccounts(){Account =ExEshantionAccount?.Account,SelectedAccountType = SelectedAccountTypes.ExEshantionCoding},
                new AccSelectedAccounts(){Account =ExDiscountAccount?.Account,SelectedAccountType = SelectedAccountTypes.ExDiscountCoding},
                new AccSelectedAccounts(){Account =ExNesieAccount?.Account,SelectedAccountType = SelectedAccountTypes.ExNesieCoding},
                new AccSelectedAccounts(){Account =ExBackAccount?.Account,SelectedAccountType = SelectedAccountTypes.ExBackCoding},
                 new AccSelectedAccounts(){Account =SupplierAccount?.Account,SelectedAccountType = SelectedAccountTypes.SupplierAccountCoding},
                new AccSelectedAccounts(){Account =OfficialCustomerAccount?.Account,SelectedAccountType = SelectedAccountTypes.OfficialCustomerAccountCoding},
                new AccSelectedAccounts(){Account =UnofficialCustomerAccount?.Account,SelectedAccountType = SelectedAccountTypes.UnofficialCustomerAccountCoding},
                new AccSelectedAccounts(){Account =WarehouseAccount?.Account,SelectedAccountType = SelectedAccountTypes.WarehouseCoding},
                new AccSelectedAccounts(){Account =BuyCostAccount?.Account,SelectedAccountType = SelectedAccountTypes.BuyCostAccount},
                new AccSelectedAccounts(){Account =SellCostAccount?.Account,SelectedAccountType = SelectedAccountTypes.SellCostAccount},
                new AccSelectedAccounts(){Account =BuyDiscountAccount?.Account,SelectedAccountType = SelectedAccountTypes.BuyDiscountCoding},
                new AccSelectedAccounts(){Account =EndPriceAccount?.Account,SelectedAccountType = SelectedAccountTypes.EndPriceCoding},
                new AccSelectedAccounts(){Account =SellDiscountAccount?.Account,SelectedAccountType = SelectedAccountTypes.SellDiscountCoding},
                new AccSelectedAccounts(){Account =BuyTaxAccount?.Account,SelectedAccountType = SelectedAccountTypes.BuyTaxCoding},
                new AccSelectedAccounts(){Account =SellTaxAccount?.Account,SelectedAccountType = SelectedAccountTypes.SellTaxCoding},
                new AccSelectedAccounts(){Account =BuyExtraAccount?.Account,SelectedAccountType = SelectedAccountTypes.BuyExtraCoding},
                new AccSelectedAccounts(){Account =SellExtraAccount?.Account,SelectedAccountType = SelectedAccountTypes.SellExtraCoding},
                new AccSelectedAccounts(){Account =SellOfficialAccount?.Account,SelectedAccountType = SelectedAccountTypes.SellOfficialCoding},
                new AccSelectedAccounts(){Account =SellUnofficialAccount?.Account,SelectedAccountType = SelectedAccountTypes.SellUnofficialCoding},
                new AccSelectedAccounts(){Account =SellBackOfficialAccount?.Account,SelectedAccountType = SelectedAccountTypes.SellBackOfficialCoding},
                new AccSelectedAccounts(){Account =SellBackUnofficialAccount?.Account,SelectedAccountType = SelectedAccountTypes.SellBackUnofficialCoding}
            };
            // The call is not awaited; its returned response is read directly, so the following
            // check assumes it exposes Status and Message.
            var response = accountService.SetSelectedCodings(selectedAccounts);

            // Only ResponseStatus.Success counts as success; any other status takes the warning
            // branch.
            if (response.Status == ResponseStatus.Success)
            {
                // The success text is fixed here and does not come from the response.
                dialogService.ShowMessageDialog("پیغام", "کدینگ های استاندارد با موفقیت بروز رسانی شدند");
            }
            else
            {
                // On any non-success status the message is taken as is from the response, so what
                // the user sees depends on what the service put there.
                dialogService.ShowMessageDialog("هشدار", response.Message);
            }
        }

        /// <summary>
        /// This view model overrides IsRepeat from ViewModelBase to return false.
        /// </summary>
        public override bool IsRepeat => false;
        /// <summary>
        /// Returning true tells Prism to reuse this instance for every navigation to the view, so
        /// OnNavigatedTo runs again on the same object each time and reloads both the list and the
        /// assignments.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Nothing is saved when the user leaves; unsaved changes to the role properties are kept
        /// only on this reused instance and are replaced by the next OnNavigatedTo.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// Being async void, this runs after Prism's call returns, and an exception thrown after an
        /// await is not passed back to the caller. The role properties are replaced only after both
        /// service calls finish. The order matters: Accounts must be filled before the roles are
        /// built, because each role's NameWithParent is looked up in Accounts.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The argument true is passed to GetRawAccountsWithParent on each load; the shown code
            // does not say what it selects.
            var accountsRes = await accountService.GetRawAccountsWithParent(true);
            // Clearing first keeps repeated navigations from piling up duplicate entries in the
            // reused collection.
            Accounts.Clear();
            // Only accounts with no children become choices: a null Children or an empty one both
            // qualify. They are ordered by Account.Code. For example, a parent with two children
            // is left out while both children are listed.
            Accounts.AddRange(accountsRes.Payload.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));
            // Assignments are read only after Accounts is filled, since the lookups below search
            // that collection.
            var savedRes = await accountService.GetSelectedAccounts();
            var selectedAccounts = savedRes.Payload;
            // Each role repeats the same pattern. Account is taken from the first saved record
            // whose SelectedAccountType matches, so only the first of any duplicates is used.
            // NameWithParent comes from the entry in Accounts whose Account.Id equals that
            // record's AccountId. If no record matches, both are null, but the property still gets
            // a new, non-null AccountDto. If the saved account is not a child-free account in
            // Accounts, Account is set and NameWithParent is null. The inner search runs again for
            // each element of Accounts that the outer search checks.
            ExReceivableAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExReceiveCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExReceiveCoding)?.AccountId)?.NameWithParent
            };
            ExCashAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExCashCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExCashCoding)?.AccountId)?.NameWithParent
            };
            ExReceiveChequeAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExReceiveChequeCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExReceiveChequeCoding)?.AccountId)?.NameWithParent
            };
            ExPayChequeAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExPayChequeCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExPayChequeCoding)?.AccountId)?.NameWithParent
            };
            // Reads the record saved under ExPayRecieveCoding, matching the type Submit writes for
            // this property.
            ExVagozariAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExPayRecieveCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExPayRecieveCoding)?.AccountId)?.NameWithParent
            };
            ExEntezamiAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExEntezamiCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExEntezamiCoding)?.AccountId)?.NameWithParent
            };
            ExGiftAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExGiftCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExGiftCoding)?.AccountId)?.NameWithParent
            };
            ExFPAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExFPCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExFPCoding)?.AccountId)?.NameWithParent
            };
            ExEshantionAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExEshantionCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExEshantionCoding)?.AccountId)?.NameWithParent
            };
            ExDiscountAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExDiscountCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExDiscountCoding)?.AccountId)?.NameWithParent
            };
            ExNesieAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExNesieCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExNesieCoding)?.AccountId)?.NameWithParent
            };
            // Last of the Ex roles; the next block moves to the supplier, customer and buy or sell
            // roles in the same order Submit sends them.
            ExBackAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExBackCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.ExBackCoding)?.AccountId)?.NameWithParent
            };



            // Same lookup pattern, for the supplier and customer roles.
            SupplierAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SupplierAccountCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SupplierAccountCoding)?.AccountId)?.NameWithParent
            };
            OfficialCustomerAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.OfficialCustomerAccountCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.OfficialCustomerAccountCoding)?.AccountId)?.NameWithParent
            };
            UnofficialCustomerAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.UnofficialCustomerAccountCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.UnofficialCustomerAccountCoding)?.AccountId)?.NameWithParent
            };
            WarehouseAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.WarehouseCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.WarehouseCoding)?.AccountId)?.NameWithParent
            };
            // BuyCostAccount and SellCostAccount pair with the enum values BuyCostAccount and
            // SellCostAccount, not values ending in Coding, so a search for Coding values will
            // miss them.
            BuyCostAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.BuyCostAccount)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.BuyCostAccount)?.AccountId)?.NameWithParent
            };
            SellCostAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellCostAccount)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellCostAccount)?.AccountId)?.NameWithParent
            };
            BuyDiscountAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.BuyDiscountCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.BuyDiscountCoding)?.AccountId)?.NameWithParent
            };
            // EndPriceCoding is read here between the buy and sell discount roles, matching its
            // place in Submit.
            EndPriceAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.EndPriceCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.EndPriceCoding)?.AccountId)?.NameWithParent
            };
            SellDiscountAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellDiscountCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellDiscountCoding)?.AccountId)?.NameWithParent
            };
            BuyTaxAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.BuyTaxCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.BuyTaxCoding)?.AccountId)?.NameWithParent
            };
            SellTaxAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellTaxCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellTaxCoding)?.AccountId)?.NameWithParent
            };
            BuyExtraAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.BuyExtraCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.BuyExtraCoding)?.AccountId)?.NameWithParent
            };
            SellExtraAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellExtraCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellExtraCoding)?.AccountId)?.NameWithParent
            };
            SellOfficialAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellOfficialCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellOfficialCoding)?.AccountId)?.NameWithParent
            };
            SellUnofficialAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellUnofficialCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellUnofficialCoding)?.AccountId)?.NameWithParent
            };
            SellBackOfficialAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellBackOfficialCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellBackOfficialCoding)?.AccountId)?.NameWithParent
            };
            // Last of the 29 roles; every one of the 29 role properties has now been replaced, so
            // the view shows the saved state as of this navigation.
            SellBackUnofficialAccount = new AccountDto()
            {
                Account = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellBackUnofficialCoding)?.Account,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.SellBackUnofficialCoding)?.AccountId)?.NameWithParent
            };
        }
    }
}
