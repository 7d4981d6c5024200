/*
 * Backs a Prism dialog that creates or edits a float group: its name, linked leaf accounts,
 * personnel or customer type, sell and buy discount percents, price type and the roles allowed to
 * use it. OnDialogOpened loads price types and, in edit mode, copies the passed group into the
 * bound properties; it then fills the account tree and role list and pre-checks the group's
 * accounts. Checking accounts in the tree rebuilds SelectedValidAccounts from CheckedItems and
 * expands each checked parent into its leaves, while AddAccount and RemoveAccount change that list
 * one account at a time. Submit validates the input, builds or updates the group, saves it through
 * the repository and closes the dialog with the saved group under "group".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Velviria.Models.Entities;
using Velviria.Models.Dtos;
using Velviria.Models.Enums.Entities;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class AddPersonGroupDViewModel : ViewModelBase,IDialogAware
{
    private bool isEdit;
    private string name;
    private string status;
    private IEnumerable<AccountDto> items;
    private readonly IAccountRepository  accountRepository;
    private readonly IDialogService dialogService;
    private readonly ISharedTradeServices tradeService;
    private readonly ISharedUserService userService;
    /// <summary>
    /// Group passed in edit mode; Submit changes this same object rather than building a new one.
    /// </summary>
    private FloatGroups personGroup;
    private string submitContent;
    /// <summary>
    /// Read from the "floatType" dialog parameter when the dialog opens and applied only to new
    /// groups; an edited group keeps its own type.
    /// </summary>
    private FloatTypes floatType;
    private AccountDto selectedAccount;
    private bool isPersonel;
    private decimal sellFactorDiscountPercent;
    private decimal buyFactorDiscountPercent;
    private TrPriceTypes priceType;
    private MainRoles selectedRole;
    private MainRoles role;

    public MainRoles SelectedRole
    {
        get => selectedRole;
        set => SetProperty(ref role, value);
    }
    public MainRoles Role
    {
        get => role;
        set => SetProperty(ref role, value);
    }

    /// <summary>
    /// Defaults to true through the field initializer. While it is true, AddRole refuses to add
    /// roles and a new group is saved with no role list.
    /// </summary>
    public bool AvailableForAllRoles
    {
        get => availableForAllRoles;
        set => SetProperty(ref availableForAllRoles, value);
    }


    public TrPriceTypes PriceType
    {
        get => priceType;
        set => SetProperty(ref priceType, value);
    }

    public decimal SellFactorDiscountPercent
    {
        get => sellFactorDiscountPercent;
        set => SetProperty(ref sellFactorDiscountPercent, value);
    }

    public decimal BuyFactorDiscountPercent
    {
        get => buyFactorDiscountPercent;
        set => SetProperty(ref buyFactorDiscountPercent, value);
    }
    

    public bool IsPersonel
    {
        get => isPersonel;
        set => SetProperty(ref isPersonel, value);
    }
   
    public AccountDto SelectedAccount
    {
        get => selectedAccount;
        set => SetProperty(ref selectedAccount, value);
    }

    public string SubmitContent
    {
        get => submitContent;
        set => SetProperty(ref submitContent, value);
    }

    public bool IsEdit
    {
        get => isEdit;
        set => SetProperty(ref isEdit, value);
    }

    public string Name
    {
        get => name;
        set => SetProperty(ref name, value);
    }

    public string Status
    {
        get => status;
        set => SetProperty(ref status, value);
    }

    public DelegateCommand AddRoleCommand { get; set; }
    public DelegateCommand RemoveRoleCommand { get; set; }
    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand<AccountDto> AddAccountCommand { get; set; }
    public DelegateCommand<AccAccounts> RemoveAccountCommand { get; set; }
    private bool availableForAllRoles=true;

    public ObservableCollection<object> AddedGroups { get; set; } = new ObservableCollection<object>();
    public ObservableCollection<AccountDto> Accounts { get; set; } = new ObservableCollection<AccountDto>();
    /// <summary>
    /// Bound to the tree's checked nodes. Every change to it rebuilds SelectedValidAccounts from
    /// scratch, so accounts added by hand are replaced whenever the checked set changes.
    /// </summary>
    public ObservableCollection<object> CheckedItems { get; set; } = new ObservableCollection<object>();
    /// <summary>
    /// Leaf accounts the group will be linked to; Submit requires at least one.
    /// </summary>
    public ObservableCollection<AccAccounts> SelectedValidAccounts { get; set; } = new ObservableCollection<AccAccounts>();
    public ObservableCollection<TrPriceTypes> PriceTypes { get; set; } = new ObservableCollection<TrPriceTypes>();
    public ObservableCollection<MainRoles> Roles { get; set; } = new ObservableCollection<MainRoles>();
    public ObservableCollection<MainRoles> SelectedRoles { get; set; } = new ObservableCollection<MainRoles>();

    public AddPersonGroupDViewModel(IAccountRepository accountRepository, IDialogService dialogService,ISharedTradeServices tradeService, ISharedUserService userService)
    {
        this.accountRepository = accountRepository;
        this.dialogService = dialogService;
        this.tradeService = tradeService;
        this.userService = userService;
        // Subscribed before OnDialogOpened fills CheckedItems, so pre-checked accounts pass
        // through the same rebuild as accounts the user checks.
        CheckedItems.CollectionChanged += SelectedAccounts_CollectionChanged;
        SubmitCommand = new DelegateCommand(Submit);
        AddAccountCommand = new DelegateCommand<AccountDto>(AddAccount);
        RemoveAccountCommand = new DelegateCommand<AccAccounts>(RemoveAccount);
        AddRoleCommand = new DelegateCommand(AddRole);
        RemoveRoleCommand = new DelegateCommand(RemoveRole);
    }

    private void RemoveRole()
    {
        if (Role is null)
        {
            return;
        }
        SelectedRoles.Remove(Role);
    }

    /// <summary>
    /// Role holds the current picker choice. It is added once, matched by Id, so a role restored
    /// from the edited group and the same role picked from Roles count as one even if they are
    /// separate objects. The picker is cleared afterwards.
    /// </summary>
    private void AddRole()
    {
        if (AvailableForAllRoles)
        {
            dialogService.ShowMessageDialog("هشدار", "دسترسی برای تمام نقش ها مجاز است");
            return;
        }
        if (Role is null)
        {
            dialogService.ShowMessageDialog("هشدار", "نقش انتخاب نشده است");
            return;
        }
        if (SelectedRoles.Any(a=>a.Id==Role.Id))
        {
            dialogService.ShowMessageDialog("هشدار", "این نقش از قبل موجود است");
            return;
        }
        SelectedRoles.Add(Role);
        Role = null;
    }

    private void RemoveAccount(AccAccounts obj)
    {
        if (obj is null)
        {
            return;
        }
        SelectedValidAccounts.Remove(obj);
    }

    /// <summary>
    /// Accepts only leaf accounts; a parent is refused with a warning. This matches
    /// GetValidAccounts, which expands checked parents into their leaves.
    /// </summary>
    private void AddAccount(AccountDto obj)
    {
        if (obj is null)
        {
            return;
        }

        if (SelectedValidAccounts.Any(a=>a.Id==obj.Account.Id))
        {

            dialogService.ShowMessageDialog("هشدار", "این کدینگ از قبل اضافه شده است");

            return;
        }

        // A null Children collection counts as a leaf, the same as an empty one.
        if (obj.Children?.Any() == true)
        {
            dialogService.ShowMessageDialog("هشدار","کدینگ های دارای فرزند نمی توانند انتخاب شوند");
            return;
        }
        SelectedValidAccounts.Add(obj.Account);
    }

    /// <summary>
    /// Checks run in this order: accounts, name, roles. The first failure sets Status and returns,
    /// so the dialog stays open.
    /// </summary>
    private void Submit()
    {
        Status = string.Empty;
        if (SelectedValidAccounts.Count == 0)
        {
            Status = "گروه حتما باید به کدینگ متصل باشد";
            return;
        }
        // Only null or empty names are rejected; a name made only of spaces passes.
        if (string.IsNullOrEmpty(Name))
        {
            Status = "گروه نمی تواند بدون نام باشد";
            return;
        }
        if (!AvailableForAllRoles && !SelectedRoles.Any())
        {
            Status = "هیچ نقشی دارای مجوز دسترسی نیست";
            return;
        }

        FloatGroups resultGroup;
        if (IsEdit)
        {
            resultGroup = personGroup;

            // The whole link list is replaced with new rows that carry only AccountId, and any
            // previous links are dropped.
            resultGroup.GroupAccounts = SelectedValidAccounts.Select(a=>new FloatGroupAccounts(){AccountId = a.Id}).ToList();
            resultGroup.Name = Name;
            resultGroup.SellFactorDiscountPercent = SellFactorDiscountPercent;
            resultGroup.BuyFactorDiscountPercent = BuyFactorDiscountPercent;
            resultGroup.CorporateType = IsPersonel ? CorporateTypes.Personnel : CorporateTypes.Customer;
            resultGroup.PriceType = PriceType;
            resultGroup.AvailableForAllRoles = AvailableForAllRoles;
            // When editing with AvailableForAllRoles true, FloatGroupRoles keeps its loaded value,
            // whereas an insert sets it to null.
            if (!AvailableForAllRoles)
            {
                resultGroup.FloatGroupRoles=SelectedRoles.Select(a=>new FloatGroupRoles(){RoleId=a.Id,Role=a}).ToList();
            }
        }
        else
        {
            resultGroup =new FloatGroups()
            {
                FloatType = floatType,
                Name = Name,
                CorporateType = IsPersonel ? CorporateTypes.Personnel : CorporateTypes.Customer,
                GroupAccounts = SelectedValidAccounts.Select(a=>new FloatGroupAccounts(){AccountId = a.Id}).ToList(),
                SellFactorDiscountPercent = SellFactorDiscountPercent,
                BuyFactorDiscountPercent = BuyFactorDiscountPercent,
                PriceType = PriceType,
                AvailableForAllRoles=AvailableForAllRoles,
                FloatGroupRoles=AvailableForAllRoles?null: SelectedRoles.Select(a=>new FloatGroupRoles(){RoleId=a.Id,Role=a}).ToList()
            };
        }

        // The group returned by the repository replaces the local object, and that returned group
        // is what the caller receives.
        resultGroup = IsEdit ? accountRepository.EditFloatGroup(resultGroup) : accountRepository.InsertFloatGroup(resultGroup);
        RequestClose(new DialogResult(ButtonResult.OK,new DialogParameters(){{"group", resultGroup}}));
    }

    /// <summary>
    /// Ignores what kind of change occurred: it clears the list and re-adds from every checked
    /// item. For example, checking parent P with leaves A and B, and also checking A, yields [A,
    /// B].
    /// </summary>
    private void SelectedAccounts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        SelectedValidAccounts.Clear();
        var allChecked = CheckedItems;

        SelectedValidAccounts.AddRange(GetValidAccounts(allChecked.Cast<AccountDto>()));
    }

    /// <summary>
    /// Walks down recursively, so a checked parent contributes every leaf beneath it, at any depth,
    /// and never contributes itself.
    /// </summary>
    private IEnumerable<AccAccounts> GetValidAccounts(IEnumerable<AccountDto> allAccounts)
    {
        var validAccs = new List<AccAccounts>();
        foreach (var account in allAccounts)
        {
            if (account.Children==null||account.Children.Count() == 0)
            {
                validAccs.Add(account.Account);
            }
            else
            {
                validAccs.AddRange(GetValidAccounts(account.Children));
            }
        }

        // Duplicates are removed by account Id, covering a parent checked with one of its children
        // and equal accounts held in separate instances.
        return validAccs.DistinctBy(a => a.Id).ToList();
    }

    public override bool IsRepeat => true;

    public event Action<IDialogResult> RequestClose;
    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// Price types are loaded first because edit mode looks up the group's price type with First,
    /// which throws if that Id is not among the loaded types.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        PriceTypes.AddRange((await tradeService.GetPriceTypes()).Result);
        // Edit mode is signalled only by the presence of the "isEdit" key; its value is never
        // read.
        if (parameters.ContainsKey("isEdit"))
        {
            isEdit = true;
            SubmitContent = "ویرایش گروه";
            personGroup = parameters.GetValue<FloatGroups>("personGroup");
            Name = personGroup.Name;
            var addedAccounts = personGroup.GroupAccounts.Select(a => new AccountDto() {Account = a.Account})
                .ToList();
            // Accounts loaded from the group get empty Children, so they count as leaves wherever
            // children are checked.
            addedAccounts.ForEach(a=>a.Account.Children=new List<AccAccounts>());
            SelectedValidAccounts.AddRange(addedAccounts.Select(a=>a.Account));
            IsPersonel = personGroup.CorporateType == CorporateTypes.Personnel;
            SellFactorDiscountPercent = personGroup.SellFactorDiscountPercent;
            BuyFactorDiscountPercent = personGroup.BuyFactorDiscountPercent;
            RaisePropertyChanged("checkedItemsAdded");
            // A null PriceTypeId leaves PriceType null.
            PriceType = personGroup.PriceTypeId == null
                ? null
                : PriceTypes.First(a => a.Id == personGroup.PriceTypeId);
            if (personGroup.FloatGroupRoles!=null&&personGroup.FloatGroupRoles.Any())
            {
                SelectedRoles.AddRange(personGroup.FloatGroupRoles.Select(a=>a.Role));
            }
            AvailableForAllRoles = personGroup.AvailableForAllRoles;
        }
        else
        {
            SubmitContent = "ثبت گروه جدید";
        }

        floatType = parameters.GetValue<FloatTypes>("floatType");
        // Only accounts of the Detailed nature are offered in the tree.
        var allAccounts = await accountRepository.GetAllAccounts(AccountNatures.Detailed);
        items = allAccounts.Select(a => new AccountDto() {Account = a});
        Accounts.AddRange(items);
        Roles.AddRange(userService.GetRoles());
        // Adding to CheckedItems triggers a rebuild that clears and refills SelectedValidAccounts.
        // The ToArray snapshot keeps the source list from changing while it is being enumerated.
        var addedChecked = SelectedValidAccounts.ToArray().Select(a => new AccountDto()
        {
            Account=a,
            IsChecked = true,
        });
        CheckedItems.AddRange(addedChecked);
    }
}
