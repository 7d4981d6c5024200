/*
 * Dialog view model that creates a new tankhah record and manages its payment methods.
 * OnDialogOpened loads float item groups, account-to-float-group links, leaf accounts, the UId and
 * the existing payment methods. Those cached lists drive two setters: picking Account decides
 * whether a cost center is required and fills CostCenters, and picking PaymentMethodAccount clears
 * and refills Persons, Projects and PCostCenters through SetFloatItems. AddPaymentMethod and
 * RemovePaymentMethod write to the account service immediately and update PaymentMethods. Submit
 * inserts the tankhah and closes the dialog, passing the saved entity under the "tankhah" key.
 * Both setters read the cached lists, so they depend on OnDialogOpened having loaded them.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using Velviria.Modules.Accountant.Data.Models;



namespace Velviria.Modules.Accountant.Main.ViewModels
{
    class AddTankhahDViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Every float item paired with its group, loaded once on open. Later filtered by float
        /// type and by whether the group's GroupAccounts contain a given account id.
        /// </summary>
        IEnumerable<FloatItemGroupDto> floatItemGroupDtos;
        /// <summary>
        /// Links between accounts and float groups. An account needs a float of some type when any
        /// link carries its id and a group of that type.
        /// </summary>
        IEnumerable<FloatGroupAccounts> floatGroupAccounts;
        string subject;
        string desc;
        AccountDto account;
        private readonly IAccountService accountService;
        private readonly IDialogService dialogService;
        private readonly IFloatService floatService;
        private int uId;
        IEnumerable<string> descs;

        IEnumerable<FloatItems> costCenters;


        /// <summary>
        /// True when the selected Account has a cost-center float link; Submit then refuses to
        /// continue without CostCenter.
        /// </summary>
        bool hasCostCenter;
        FloatItemGroupDto costCenter;
        /// <summary>
        /// The three Have*Float flags describe PaymentMethodAccount, not Account. AddPaymentMethod
        /// demands the matching selection for each flag that is true.
        /// </summary>
        bool havePersonFloat;
        bool haveProjectFloat;
        bool haveCostCenterFloat;
        FloatItemGroupDto personGroupDto;
        FloatItemGroupDto projectGroupDto;
        FloatItemGroupDto costCenterGroupDto;
        AccountDto paymentMethodAccount;
        TankhahPaymentMethodDto paymentMethod;
        private string paymentMethodName;

        public string PaymentMethodName
        {
            get
            {
                return paymentMethodName;
            }
            set
            {
                SetProperty(ref paymentMethodName, value);
            }
        }

        public TankhahPaymentMethodDto PaymentMethod
        {
            get
            {
                return paymentMethod;
            }
            set
            {
                SetProperty(ref paymentMethod, value);
            }
        }

        public AccountDto PaymentMethodAccount
        {
            get
            {
                return paymentMethodAccount;
            }
            // Lists and selections are cleared before refilling so items from the previously
            // chosen account never linger. Setting null, as AddPaymentMethod does after saving,
            // only clears them.
            set
            {
                SetProperty(ref paymentMethodAccount, value);
                Persons.Clear();
                PCostCenters.Clear();
                Projects.Clear();
                PersonGroupDto = null;
                ProjectGroupDto = null;
                CostCenterGroupDto = null;
                if (value is not null)
                    SetFloatItems(value);

            }
        }
        public FloatItemGroupDto PersonGroupDto
        {
            get
            {
                return personGroupDto;
            }
            set
            {
                SetProperty(ref personGroupDto, value);
            }
        }

        public FloatItemGroupDto ProjectGroupDto
        {
            get
            {
                return projectGroupDto;
            }
            set
            {
                SetProperty(ref projectGroupDto, value);
            }
        }

        public FloatItemGroupDto CostCenterGroupDto
        {
            get
            {
                return costCenterGroupDto;
            }
            set
            {
                SetProperty(ref costCenterGroupDto, value);
            }
        }

        public bool HavePersonFloat
        {
            get
            {
                return havePersonFloat;
            }
            set
            {
                SetProperty(ref havePersonFloat, value);
            }
        }

        public bool HaveCostCenterFloat
        {
            get
            {
                return haveCostCenterFloat;
            }
            set
            {
                SetProperty(ref haveCostCenterFloat, value);
            }
        }

        public bool HaveProjectFloat
        {
            get
            {
                return haveProjectFloat;
            }
            set
            {
                SetProperty(ref haveProjectFloat, value);
            }
        }

        public FloatItemGroupDto CostCenter
        {
            get
            {
                return costCenter;
            }
            set
            {
                SetProperty(ref costCenter, value);
            }
        }


        public bool HasCostCenter
        {
            get
            {
                return hasCostCenter;
            }
            set
            {
                SetProperty(ref hasCostCenter, value);
            }
        }
        public int UId
        {
            get
            {
                return uId;
            }
            set
            {
                SetProperty(ref uId, value);
            }
        }

        /// <summary>
        /// Example: if account id 12 has a link to a CostCenter group, HasCostCenter becomes true.
        /// CostCenters then receives every cost-center item whose group lists account 12, and
        /// CostCenter is reset to null so the user must choose again.
        /// </summary>
        public AccountDto Account
        {
            get
            {
                return account;
            }
            set
            {
                SetProperty(ref account, value);
                CostCenters.Clear();
                CostCenter = null;
                if (value is not null)
                    HasCostCenter = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.CostCenter);
                if (value is not null && HasCostCenter)
                {

                    // CostCenters holds only the cost centers of the current fund account.
                    CostCenters.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.CostCenter && a.FloatGroup.GroupAccounts.Any(b => b.AccountId == value.Account.Id)));
                }
            }
        }

        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                SetProperty(ref subject, value);
            }
        }
        public string Desc
        {
            get
            {
                return desc;
            }
            set
            {
                SetProperty(ref desc, value);
            }
        }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand AddPaymentMethodCommand { get; set; }
        public DelegateCommand<TankhahPaymentMethodDto> RemovePaymentMethodCommand { get; set; }
        /// <summary>
        /// Only leaf accounts (no children) ordered by Code, filled in OnDialogOpened.
        /// </summary>
        public ObservableCollection<AccountDto> Accounts { get; set; } = new ObservableCollection<AccountDto>();
        /// <summary>
        /// Choices for the tankhah's own Account. PCostCenters holds the separate choices for the
        /// payment-method account.
        /// </summary>
        public ObservableCollection<FloatItemGroupDto> CostCenters { get; set; } = new ObservableCollection<FloatItemGroupDto>();
        public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new ObservableCollection<FloatItemGroupDto>();
        public ObservableCollection<FloatItemGroupDto> Projects { get; set; } = new ObservableCollection<FloatItemGroupDto>();
        public ObservableCollection<FloatItemGroupDto> PCostCenters { get; set; } = new ObservableCollection<FloatItemGroupDto>();

        public ObservableCollection<TankhahPaymentMethodDto> PaymentMethods { get; set; } = new ObservableCollection<TankhahPaymentMethodDto>();
        public AddTankhahDViewModel(IAccountService accountService, IDialogService dialogService, IFloatService floatService)
        {
            this.accountService = accountService;
            this.dialogService = dialogService;
            this.floatService = floatService;
            SubmitCommand = new DelegateCommand(Submit);
            AddPaymentMethodCommand = new DelegateCommand(AddPaymentMethod);
            RemovePaymentMethodCommand = new DelegateCommand<TankhahPaymentMethodDto>(RemovePaymentMethod);
        }

        /// <summary>
        /// Validation runs in order: account, name, then one selection per true float flag. Each
        /// failure warns and returns before anything is saved. The floats list collects item/group
        /// id pairs in the order cost center, person, project. For example, an account linked to
        /// Person and Project groups yields two entries.
        /// </summary>
        private async void AddPaymentMethod()
        {
            if (PaymentMethodAccount is null)
            {
                dialogService.ShowMessageDialog("هشدار", "کدینگ روش پرداخت انتخاب نشده است");
                return;
            }
            if (string.IsNullOrEmpty(PaymentMethodName))
            {
                dialogService.ShowMessageDialog("هشدار", "نام روش پرداخت انتخاب نشده است");
                return;
            }

            List<AccTankhahPaymentMethodFloats> floats = new List<AccTankhahPaymentMethodFloats>();
            if (HaveCostCenterFloat)
            {
                if (CostCenterGroupDto is null)
                {
                    dialogService.ShowMessageDialog("هشدار", "مرکز هزینه انتخاب نشده است");
                    return;
                }
                floats.Add(new AccTankhahPaymentMethodFloats { FloatItemId = CostCenterGroupDto.FloatItem.Id, FloatGroupId = CostCenterGroupDto.FloatGroup.Id });
            }
            if (HavePersonFloat)
            {
                if (PersonGroupDto is null)
                {
                    dialogService.ShowMessageDialog("هشدار", "شخص انتخاب نشده است");
                    return;
                }
                floats.Add(new AccTankhahPaymentMethodFloats { FloatItemId = PersonGroupDto.FloatItem.Id, FloatGroupId = PersonGroupDto.FloatGroup.Id });
            }
            if (HaveProjectFloat)
            {
                if (ProjectGroupDto is null)
                {
                    dialogService.ShowMessageDialog("هشدار", "پروژه انتخاب نشده است");
                    return;
                }
                floats.Add(new AccTankhahPaymentMethodFloats { FloatItemId = ProjectGroupDto.FloatItem.Id, FloatGroupId = ProjectGroupDto.FloatGroup.Id });
            }

            AccTankhahPaymentMethods paymentMethod = new AccTankhahPaymentMethods
            {
                Account = PaymentMethodAccount.Account,
                AccountId = PaymentMethodAccount.Account.Id,
                Name = PaymentMethodName,
                Floats = floats
            };
            paymentMethod = await accountService.InsertTankhahPaymentMethod(paymentMethod);
            // Row is computed from Count before the add, so with three methods already listed the
            // new one gets Row 4.
            PaymentMethods.Add(new TankhahPaymentMethodDto { PaymentMethod = paymentMethod, Row = PaymentMethods.Count + 1 });

            PaymentMethodName = string.Empty;
            // Setting null runs the PaymentMethodAccount setter, which empties the float lists and
            // selections ready for the next entry.
            PaymentMethodAccount = null;
        }
        /// <summary>
        /// A null argument does nothing. Otherwise the user is asked to confirm, and the service
        /// removal and the list removal both happen only when the dialog returns Yes.
        /// </summary>
        private void RemovePaymentMethod(TankhahPaymentMethodDto method)
        {
            if (method is null)
                return;
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این روش پرداخت اطمینان دارید؟", OnClose: async r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    await accountService.RemovePaymentMethod(method.PaymentMethod);
                    PaymentMethods.Remove(method);
                }

            });

        }
        private async void Submit()
        {
            // Only Account and Desc are required here; Subject is not checked.
            if (Account is null || string.IsNullOrEmpty(Desc))
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر مورد نیاز را وارد کنید");
                return;
            }
            if (HasCostCenter && CostCenter is null)
            {
                dialogService.ShowMessageDialog("هشدار", "مرکز هزینه برای این کدینگ الزامی است");
                return;
            }
            // The cost-center ids use null-conditional access, so they stay null when the account
            // needs no cost center. UId is copied as loaded in OnDialogOpened.
            AccTankhah tankhah = new AccTankhah
            {
                Account = Account.Account,
                AccountId = Account.Account.Id,
                Desc = Desc,
                UId = UId,
                CostCenterGroupId = CostCenter?.FloatGroup?.Id,
                CostCenterItemId = CostCenter?.FloatItem?.Id,
            };
            tankhah = await accountService.InsertTankhah(tankhah);
            var p = new DialogParameters { { "tankhah", tankhah } };
            // The saved entity returned by InsertTankhah, not the local one, is passed back to the
            // caller with an OK result.
            RequestClose(new DialogResult(ButtonResult.OK, p));
        }

        public string Title => "";
#pragma warning disable 0067 

        public event Action<IDialogResult> RequestClose;
#pragma warning restore 0067

        public bool CanCloseDialog() => true;
        public void OnDialogClosed()
        {

        }
        /// <summary>
        /// The three flags are set first, then each true flag appends the matching items whose
        /// group links to the account. The caller has already cleared the lists, so this only adds.
        /// </summary>
        void SetFloatItems(AccountDto value)
        {

            if (value is not null)
            {
                HavePersonFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.Person);
                HaveProjectFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.Project);
                HaveCostCenterFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.CostCenter);
            }
            if (HavePersonFloat)
            {

                Persons.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.Person && a.FloatGroup.GroupAccounts.Any(b => b.AccountId == value.Account.Id)));
            }
            if (HaveProjectFloat)
            {
                Projects.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.Project && a.FloatGroup.GroupAccounts.Any(b => b.AccountId == value.Account.Id)));
            }
            if (HaveCostCenterFloat)
            {
                PCostCenters.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.CostCenter && a.FloatGroup.GroupAccounts.Any(b => b.AccountId == value.Account.Id)));
            }
        }
        /// <summary>
        /// The float data are awaited before Accounts is filled. Until then the account list is
        /// empty, so the setters that read the float data cannot run before that data exists.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            descs = parameters.GetValue<IEnumerable<string>>("descs");



            floatItemGroupDtos = await accountService.GetFloatItemGroups();
            floatGroupAccounts = (await accountService.GetFloatGroupAccounts()).Payload;
            costCenters = floatService.GetFloatItems(FloatTypes.Person);



            var response = await accountService.GetRawAccountsWithParent(true);
            // An account is kept when Children is null or empty; one with any child is dropped.
            // The rest are sorted by Code.
            Accounts.AddRange(response.Payload.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));
            UId = await accountService.GetLatestTankhahUId();
            // Existing payment methods are appended as returned by the service. AddPaymentMethod
            // numbers new rows after them.
            PaymentMethods.AddRange(await accountService.GetTankhahPaymentMethods());
            Subject = "تعریف تنخواه جدید";
        }
    }
}
