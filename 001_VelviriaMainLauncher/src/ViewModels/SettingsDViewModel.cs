/*
 * Backs a settings dialog that fills its lists of users, roles, permissions, accounts, float
 * items, warehouses, SaleMali entries and marketer groups when it opens, then lets the user edit
 * them and save through commands. Key/value MainSettings rows are held in one list.
 * SetSettingValues copies them into bindable properties, and UpdateSettings writes the properties
 * back, adds any missing keys and sends the list to the user service. Choosing a User or Role
 * fills the edit fields from it, and several setters cascade into dependent lists, so the order of
 * assignments matters. The lookups that those setters read stay null until OnDialogOpened has
 * loaded them.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Enums.Entities;

namespace Velviria.Main.Launcher.ViewModels;

/// <summary>
/// Prism's dialog service drives this view model through IDialogAware. OnDialogOpened does all the
/// loading, and CanCloseDialog lets the dialog close at any time.
/// </summary>
internal class SettingsDViewModel : BindableBase, IDialogAware
{
    /// <summary>
    /// Every MainSettings row returned by the user service. UpdateSettings edits these rows in
    /// place or appends new ones, then replaces the list with whatever the service returns after
    /// saving.
    /// </summary>
    private List<MainSettings> settings = new();
    /// <summary>
    /// All float item and group pairs from the account service, stored by OnDialogOpened. The User
    /// setter searches it for the ShobePerson and ShobeCostCenter pairs, and the ShobeAccount
    /// setter filters it into ShobePersons.
    /// </summary>
    private IEnumerable<FloatItemGroupDto> floatItemGroupDtos;
    /// <summary>
    /// Links between accounts and float groups. The ShobeAccount setter reads it to decide whether
    /// an account carries a People float, so a non-null account must not be assigned before
    /// OnDialogOpened has filled it.
    /// </summary>
    private IEnumerable<FloatGroupAccounts> floatGroupAccounts;
    /// <summary>
    /// Master permission list. The category collections and UpdatePermissions use these same
    /// PermissionDto objects, so setting IsSelected on one of them shows up everywhere it is
    /// listed.
    /// </summary>
    private List<PermissionDto> permissions = new();
    private bool checkInventory;
    private readonly ISharedUserService userService;
    private readonly ISharedFloatService floatService;
    private readonly ISharedTradeServices warehouseService;
    private readonly ISharedAccountService accountService;
    private readonly IDialogService dialogService;
    private readonly DatabaseContext context;
    /// <summary>
    /// Backing field of IsCashier.
    /// </summary>
    private bool isCahier;
    private FloatItemGroupDto person;
    private MainUsers user;
    private TrWarehouses warehouse;
    private AccountDto tankhahCashAccount;
    private AccountDto tankhahCardAccount;
    private AccountDto firstPosAccount;
    private AccountDto secondPosAccount;
    private AccountDto thirdPosAccount;
    private AccountDto cardToCardSellAccount;
    private AccountDto cashSellAccount;
    private AccountDto vitrinAccount;
    private AccountDto snappAccount;
    private AccountDto digiJetAccount;
    private AccountDto shobeAccount;
    private string name;
    private string editedName;
    private string editedRoleName;
    private int password;
    private int editedPassword;
    private MainRoles role;
    private MainRoles editedRole;
    private decimal buyCredit;
    private decimal sellCredit;
    private decimal buyRequestCredit;
    private decimal approveBuyRequestCredit;
    private bool isJustBreakingReport;
    private bool editedIsJustBreakingReport;
    private bool hasPersonFloatInShobe;
    private FloatItemGroupDto shobePerson;
    private FloatItemGroupDto shobeCostCenter;
    private decimal tax;
    private decimal avarez;
    private string compName;
    private string compEcoNumber;
    private string compSabt;
    private string compPhone;
    private string compPostalCode;
    private string compSabtNum;
    private string compAddress;
    private string taxAccount;
    private bool disableSellFactorDate;
    private bool evaluateTaxInCashier;
    private bool enableRemainingInInformalSellFactor;
    private bool enableRemainingInFormalSellFactor;
    private bool isFormalAsDefault;
    private bool selectAllAccountingPermissions;
    private bool selectAllTradePermissions;
    private bool isFromBeforeByDefault;
    private MainSaleMali saleMali;
    private string docFirstSignature;
    private string docSecondSignature;
    private string docThirdSignature;
    private bool lockCashierUser;
    private TrMarketerGroups marketerGroup;
    private TrMarketers marketer;
    private string logoImageLocation;
    private string firstCustomMessage;
    private string secondCustomMessage;
    private bool locked = true;
    /// <summary>
    /// Starts as true so the progress indicator shows while OnDialogOpened is loading. That method
    /// sets it to false as its last step.
    /// </summary>
    private bool showProgress = true;
    /// <summary>
    /// Set while the CollectionChanged handlers recompute the select-all flags. The PropertyChanged
    /// handler checks it, so a recomputed flag does not get pushed back onto every permission item.
    /// </summary>
    private bool syncingSelectAll;

    public string LogoImageLocation
    {
        get => logoImageLocation;
        set => SetProperty(ref logoImageLocation, value);
    }

    public string FirstCustomMessage
    {
        get => firstCustomMessage;
        set => SetProperty(ref firstCustomMessage, value);
    }

    public string SecondCustomMessage
    {
        get => secondCustomMessage;
        set => SetProperty(ref secondCustomMessage, value);
    }

    public event Action<IDialogResult> RequestClose;

    public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new();
    public ObservableCollection<MainUsers> Users { get; set; } = new();
    public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();
    public ObservableCollection<AccountDto> Accounts { get; set; } = new();
    public ObservableCollection<MainRoles> Roles { get; set; } = new();
    public ObservableCollection<PermissionDto> AccountantPermissions { get; set; } = new();
    public ObservableCollection<PermissionDto> TradePermissions { get; set; } = new();
    public ObservableCollection<PermissionDto> ProductionPermissions { get; set; } = new();
    public ObservableCollection<PermissionDto> ExchequerPermissions { get; set; } = new();

    public DelegateCommand AddUserCommand { get; set; }
    public DelegateCommand EditUserCommand { get; set; }
    public DelegateCommand AddRoleCommand { get; set; }
    public DelegateCommand EditRoleCommand { get; set; }
    public DelegateCommand UpdateSettingsCommand { get; set; }
    public DelegateCommand ChooseLogoImageCommand { get; set; }
    public DelegateCommand UpdateUserCashierSettingsCommand { get; set; }
    public DelegateCommand SubmitCompanySettingsCommand { get; set; }

    /// <summary>
    /// Replacing the group clears Marketers and refills it with that group's marketers. A Marketer
    /// chosen earlier may then no longer be in the list.
    /// </summary>
    public TrMarketerGroups MarketerGroup
    {
        get => marketerGroup;
        set
        {
            SetProperty(ref marketerGroup, value);
            Marketers.Clear();
            if (value is null) return;
            // Needs MarketerGroupItems and each item's Marketer to be loaded. The query in
            // OnDialogOpened includes both.
            Marketers.AddRange(value.MarketerGroupItems.Select(a=>a.Marketer));
        }
    }

    public TrMarketers Marketer
    {
        get => marketer;
        set => SetProperty(ref marketer, value);
    }

    public bool LockCashierUser
    {
        get => lockCashierUser;
        set => SetProperty(ref lockCashierUser, value);
    }

    public string DocFirstSignature
    {
        get => docFirstSignature;
        set => SetProperty(ref docFirstSignature, value);
    }

    public string DocSecondSignature
    {
        get => docSecondSignature;
        set => SetProperty(ref docSecondSignature, value);
    }

    public string DocThirdSignature
    {
        get => docThirdSignature;
        set => SetProperty(ref docThirdSignature, value);
    }

    /// <summary>
    /// Tax and Avarez belong to a SaleMali entry, so picking an entry reloads both from the shared
    /// ConstValues.Settings, not from the local settings list.
    /// </summary>
    public MainSaleMali SaleMali
    {
        get => saleMali;
        set
        {
            // Stored rates are fractions and the screen shows them multiplied by this factor. For
            // example, a stored 0.09 appears as 9, and UpdateSettings divides by the same 100 when
            // it saves.
            int multIndex = 100;
            
            SetProperty(ref saleMali, value);

            // Both values go to 0 first, so a null entry, or an entry with no Tax or Avarez row,
            // shows 0 and does not keep the previous entry's figures.
            Tax = 0;
            Avarez = 0;

            if (value is null) return;

            Tax = ConstValues.Settings.FirstOrDefault(a => a.Key == "Tax" && a.SaleMaliId == value.Id)?.DecimalValue * multIndex ?? 0;
            Avarez = ConstValues.Settings.FirstOrDefault(a => a.Key == "Avarez" && a.SaleMaliId == value.Id)?.DecimalValue * multIndex ?? 0;
        }
    }
    public bool IsFromBeforeByDefault
    {
        get => isFromBeforeByDefault;
        set => SetProperty(ref isFromBeforeByDefault, value);
    }
    /// <summary>
    /// A change to this flag is picked up in SettingsDViewModel_PropertyChanged, which then sets
    /// every trade permission to match.
    /// </summary>
    public bool SelectAllTradePermissions
    {
        get => selectAllTradePermissions;
        set => SetProperty(ref selectAllTradePermissions, value);
    }
    /// <summary>
    /// Works like SelectAllTradePermissions, but for AccountantPermissions.
    /// </summary>
    public bool SelectAllAccountingPermissions
    {
        get => selectAllAccountingPermissions;
        set => SetProperty(ref selectAllAccountingPermissions, value);
    }

    public ObservableCollection<TrMarketerGroups> MarketerGroups { get; set; } = new();
    public ObservableCollection<TrMarketers> Marketers { get; set; } = new();
    public bool IsFormalAsDefault
    {
        get => isFormalAsDefault;
        set => SetProperty(ref isFormalAsDefault, value);
    }

    public bool EnableRemainingInInformalSellFactor
    {
        get => enableRemainingInInformalSellFactor;
        set => SetProperty(ref enableRemainingInInformalSellFactor, value);
    }

    public bool EnableRemainingInFormalSellFactor
    {
        get => enableRemainingInFormalSellFactor;
        set => SetProperty(ref enableRemainingInFormalSellFactor, value);
    }

    public bool EvaluateTaxInCashier
    {
        get => evaluateTaxInCashier;
        set => SetProperty(ref evaluateTaxInCashier, value);
    }

    public bool DisableSellFactorDate
    {
        get => disableSellFactorDate;
        set => SetProperty(ref disableSellFactorDate, value);
    }

    public string CompName
    {
        get => compName;
        set => SetProperty(ref compName, value);
    }

    public string CompEcoNumber
    {
        get => compEcoNumber;
        set => SetProperty(ref compEcoNumber, value);
    }

    public string CompSabt
    {
        get => compSabt;
        set => SetProperty(ref compSabt, value);
    }

    public string CompPhone
    {
        get => compPhone;
        set => SetProperty(ref compPhone, value);
    }

    public string CompPostalCode
    {
        get => compPostalCode;
        set => SetProperty(ref compPostalCode, value);
    }

    public string CompSabtNum
    {
        get => compSabtNum;
        set => SetProperty(ref compSabtNum, value);
    }

    public string CompAddress
    {
        get => compAddress;
        set => SetProperty(ref compAddress, value);
    }

    public string TaxAccount
    {
        get => taxAccount;
        set => SetProperty(ref taxAccount, value);
    }
    public decimal Tax
    {
        get => tax;
        set => SetProperty(ref tax, value);
    }
    public decimal Avarez
    {
        get => avarez;
        set => SetProperty(ref avarez, value);
    }

    public FloatItemGroupDto ShobeCostCenter
    {
        get => shobeCostCenter;
        set => SetProperty(ref shobeCostCenter, value);
    } 
    
    public FloatItemGroupDto ShobePerson
    {
        get => shobePerson;
        set => SetProperty(ref shobePerson, value);
    }

    public ObservableCollection<FloatItemGroupDto> ShobePersons { get; set; } = new();
    public ObservableCollection<FloatItemGroupDto> ShobeCostCenters { get; set; } = new();

    public bool HasPersonFloatInShobe
    {
        get => hasPersonFloatInShobe;
        set => SetProperty(ref hasPersonFloatInShobe, value);
    }

    public ObservableCollection<MainSaleMali> SaleMalis { get; set; } = new();

    public bool IsJustBreakingReport
    {
        get => isJustBreakingReport;
        set => SetProperty(ref isJustBreakingReport, value);
    }
    public bool EditedIsJustBreakingReport
    {
        get => editedIsJustBreakingReport;
        set => SetProperty(ref editedIsJustBreakingReport, value);
    }
    public AccountDto FirstPosAccount
    {
        get => firstPosAccount;
        set => SetProperty(ref firstPosAccount, value);
    }

    public AccountDto SecondPosAccount
    {
        get => secondPosAccount;
        set => SetProperty(ref secondPosAccount, value);
    }
    public AccountDto ThirdPosAccount
    {
        get => thirdPosAccount;
        set => SetProperty(ref thirdPosAccount, value);
    }

    public AccountDto CardToCardSellAccount
    {
        get => cardToCardSellAccount;
        set => SetProperty(ref cardToCardSellAccount, value);
    }

    public AccountDto CashSellAccount
    {
        get => cashSellAccount;
        set => SetProperty(ref cashSellAccount, value);
    }

    public AccountDto VitrinAccount
    {
        get => vitrinAccount;
        set => SetProperty(ref vitrinAccount, value);
    }

    public AccountDto SnappAccount
    {
        get => snappAccount;
        set => SetProperty(ref snappAccount, value);
    }

    public AccountDto DigiJetAccount
    {
        get => digiJetAccount;
        set => SetProperty(ref digiJetAccount, value);
    }

    public AccountDto TankhahCardAccount
    {
        get => tankhahCardAccount;
        set => SetProperty(ref tankhahCardAccount, value);
    }

    public AccountDto TankhahCashAccount
    {
        get => tankhahCashAccount;
        set => SetProperty(ref tankhahCashAccount, value);
    }

    /// <summary>
    /// Choosing a branch account decides whether a branch person must also be picked, and which
    /// people can be offered.
    /// </summary>
    public AccountDto ShobeAccount
    {
        get => shobeAccount;
        set
        {
            SetProperty(ref shobeAccount, value);
            // Cleared on every change, because a person picked for the previous account may not
            // belong to the new one. The User setter therefore assigns ShobePerson only after
            // ShobeAccount.
            ShobePerson = null;
            // True only when some float group linked to this account has FloatType People. For
            // example, if account 12 is linked to a People group, the flag becomes true and
            // UpdateUserCashierSettings will require a ShobePerson.
            HasPersonFloatInShobe = value is not null && floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.People);
            if (HasPersonFloatInShobe)
            {
                ShobePersons.Clear();
                // Refilled only when the flag is true. It keeps People items whose float group
                // lists this account among its GroupAccounts.
                ShobePersons.AddRange(floatItemGroupDtos.Where(a =>
                    a.FloatItem.FloatType == FloatTypes.People &&
                    a.FloatGroup.GroupAccounts.Any(e => e.AccountId == value.Account.Id)));
            }
        }
    }

    public bool ShowProgress
    {
        get => showProgress;
        set => SetProperty(ref showProgress, value);
    }

    public decimal BuyCredit
    {
        get => buyCredit;
        set => SetProperty(ref buyCredit, value);
    }

    public decimal SellCredit
    {
        get => sellCredit;
        set => SetProperty(ref sellCredit, value);
    }

    public decimal BuyRequestCredit
    {
        get => buyRequestCredit;
        set => SetProperty(ref buyRequestCredit, value);
    }

    public decimal ApproveBuyRequestCredit
    {
        get => approveBuyRequestCredit;
        set => SetProperty(ref approveBuyRequestCredit, value);
    }

    public string EditedName
    {
        get => editedName;
        set => SetProperty(ref editedName, value);
    }

    public string EditedRoleName
    {
        get => editedRoleName;
        set => SetProperty(ref editedRoleName, value);
    }

    public string Name
    {
        get => name;
        set => SetProperty(ref name, value);
    }

    /// <summary>
    /// Picking a role loads its name, credit limits and permission ticks into the edit fields that
    /// EditRole later reads back.
    /// </summary>
    public MainRoles Role
    {
        get => role;
        set
        {
            SetProperty(ref role, value);
            // Assigning null, as AddUser does, leaves the credit fields and permission ticks as
            // they were.
            if (value is null) return;
            UpdatePermissions(value);
            EditedRoleName = value.Name;
            BuyCredit = value.BuyCredit;
            SellCredit = value.SellCredit;
            BuyRequestCredit = value.BuyRequestCredit;
            ApproveBuyRequestCredit = value.ApproveBuyRequestCredit;
        }
    }

    /// <summary>
    /// Ticks each master permission that the role's RolePermissions references by id and clears the
    /// rest, then rebuilds the category collections.
    /// </summary>
    private void UpdatePermissions(MainRoles value)
    {
        List<PermissionDto> permissions = new();
        // The copy holds the same PermissionDto objects as the master list, so the IsSelected
        // changes below also apply to this.permissions.
        permissions.AddRange(this.permissions);

        foreach (PermissionDto item in this.permissions)
            if (value.RolePermissions
                .Any(a => a.PermissionId == item.Permission.Id))
                permissions[permissions.IndexOf(item)].IsSelected = true;
            else
                permissions[permissions.IndexOf(item)].IsSelected = false;

        // Rebuilding the categories raises CollectionChanged, which recomputes the select-all
        // flags from the new ticks.
        SetPermissionCategories(permissions);
    }

    public string Title => "تنظیمات";

    /// <summary>
    /// Passwords are kept as integers. AddUser and EditUser reject any value of zero or below.
    /// </summary>
    public int Password
    {
        get => password;
        set => SetProperty(ref password, value);
    }

    public int EditedPassword
    {
        get => editedPassword;
        set => SetProperty(ref editedPassword, value);
    }

    public MainRoles EditedRole
    {
        get => editedRole;
        set => SetProperty(ref editedRole, value);
    }

    public TrWarehouses Warehouse
    {
        get => warehouse;
        set => SetProperty(ref warehouse, value);
    }

    /// <summary>
    /// Selecting a user loads their general fields and cashier settings into the edit properties,
    /// matching stored ids against the lists loaded in OnDialogOpened. An id with no match gives
    /// null. Assigning null changes nothing.
    /// </summary>
    public MainUsers User
    {
        get => user;
        set
        {
            SetProperty(ref user, value);
            if (value != null)
            {
                IsCashier = value.IsCashier;
                EditedIsJustBreakingReport = value.IsJustBreakingReport;
                EditedName = value.Name;
                EditedRole = value.Role;

                if (value.UserCashierSettings is not null)
                {
                    // A person needs both the float item id and the float group id to match,
                    // because the same item can appear under more than one group.
                    Person = Persons.FirstOrDefault(a => a.FloatItem.Id == value.UserCashierSettings.FloatItemId && a.FloatGroup.Id == value.UserCashierSettings.FloatGroupId);
                    Warehouse = Warehouses.FirstOrDefault(a => a.Id == value.UserCashierSettings.WarehouseId);

                    TankhahCashAccount = Accounts.FirstOrDefault(a => a.Account.Id == value.UserCashierSettings.TankhahCashAccountId);
                    TankhahCardAccount = Accounts.FirstOrDefault(a => a.Account.Id == value.UserCashierSettings.TankhahCardAccountId);

                    FirstPosAccount = Accounts.FirstOrDefault(a => a.Account.Id == value.UserCashierSettings.FirstPosAccountId);
                    SecondPosAccount = Accounts.FirstOrDefault(a => a.Account.Id == value.UserCashierSettings.SecondPosAccountId);
                    ThirdPosAccount = Accounts.FirstOrDefault(a => a.Account.Id == value.UserCashierSettings.ThirdPosAccountId);
                    CardToCardSellAccount = Accounts.FirstOrDefault(a => a.Account.Id == value.UserCashierSettings.CardToCardSellAccountId);
                    CashSellAccount = Accounts.FirstOrDefault(a => a.Account.Id == value.UserCashierSettings.CashSellAccountId);
                    VitrinAccount = Accounts.FirstOrDefault(a => a.Account.Id == value.UserCashierSettings.VitrinAccountId);
                    SnappAccount = Accounts.FirstOrDefault(a => a.Account.Id == value.UserCashierSettings.SnappAccountId);
                    DigiJetAccount = Accounts.FirstOrDefault(a => a.Account.Id == value.UserCashierSettings.DigiJetAccountId);
                    // This must come before ShobePerson, because the ShobeAccount setter clears
                    // ShobePerson and refills ShobePersons.
                    ShobeAccount = Accounts.FirstOrDefault(a => a.Account.Id == value.UserCashierSettings.ShobeAccountId);

                    // Looked up in the full floatItemGroupDtos list rather than in ShobePersons,
                    // so a stored pair is restored even when it is not among the filtered people.
                    ShobePerson = floatItemGroupDtos.FirstOrDefault(a =>
                        a.FloatItem.Id == value.UserCashierSettings.ShobePersonId &&
                        a.FloatGroup.Id == value.UserCashierSettings.ShobePersonGroupId);

                    ShobeCostCenter = floatItemGroupDtos.FirstOrDefault(a =>
                        a.FloatItem.Id == value.UserCashierSettings.ShobeCostCenterId &&
                        a.FloatGroup.Id == value.UserCashierSettings.ShobeCostCenterGroupId);

                    // The group comes first because its setter fills Marketers, and the Marketer
                    // lookup on the next line searches that list.
                    MarketerGroup = MarketerGroups.FirstOrDefault(a => a.Id == value.UserCashierSettings.MarketerGroupId);
                    Marketer = Marketers.FirstOrDefault(a => a.Id == value.UserCashierSettings.MarketerId);
                }
                else
                {
                    // A user with no cashier settings clears every cashier field, so values from
                    // the previously selected user do not carry over.
                    Person = null;
                    Warehouse = null;
                    TankhahCashAccount = null;
                    TankhahCardAccount = null;
                    FirstPosAccount = null;
                    SecondPosAccount = null;
                    ThirdPosAccount = null;
                    CardToCardSellAccount = null;
                    CashSellAccount = null;
                    VitrinAccount = null;
                    SnappAccount = null;
                    DigiJetAccount = null;
                    ShobeAccount = null;
                    ShobePerson = null;
                    ShobeCostCenter = null;
                    MarketerGroup = null;
                    Marketer = null;
                }
            }
        }
    }

    public FloatItemGroupDto Person
    {
        get => person;
        set => SetProperty(ref person, value);
    }

    public bool IsCashier
    {
        get => isCahier;
        set => SetProperty(ref isCahier, value);
    }

    public bool CheckInventory
    {
        get => checkInventory;
        set => SetProperty(ref checkInventory, value);
    }

    /// <summary>
    /// The services and the database context are injected. Each command is bound to its handler,
    /// and the handlers that keep the select-all flags and the permission lists in step are
    /// attached.
    /// </summary>
    public SettingsDViewModel(ISharedUserService userService,
        ISharedFloatService floatService,
        ISharedTradeServices warehouseService,
        ISharedAccountService accountService,
        IDialogService dialogService,
        DatabaseContext context)
    {
        this.context = context;
        this.userService = userService;
        this.floatService = floatService;
        this.warehouseService = warehouseService;
        this.accountService = accountService;
        this.dialogService = dialogService;

        UpdateUserCashierSettingsCommand = new DelegateCommand(UpdateUserCashierSettings);
        AddUserCommand = new DelegateCommand(AddUser);
        EditUserCommand = new DelegateCommand(EditUser);
        AddRoleCommand = new DelegateCommand(AddRole);
        EditRoleCommand = new DelegateCommand(EditRole);
        UpdateSettingsCommand = new DelegateCommand(UpdateSettings);
        SubmitCompanySettingsCommand = new DelegateCommand(SubmitCompanySettings);
        ChooseLogoImageCommand = new DelegateCommand(ChooseLogeImage);
        // Only the accountant and trade collections have select-all flags, so only these two are
        // watched.
        AccountantPermissions.CollectionChanged += AccountantPermissions_CollectionChanged;
        TradePermissions.CollectionChanged += TradePermissions_CollectionChanged;
        // The view model listens to its own PropertyChanged to react when the user toggles a
        // select-all checkbox.
        PropertyChanged += SettingsDViewModel_PropertyChanged;
    }

    /// <summary>
    /// Opens a file picker limited to PNG files. Only the chosen path is stored, and it is saved
    /// when UpdateSettings next runs.
    /// </summary>
    private void ChooseLogeImage()
    {
        OpenFileDialog dialog = new()
        {
            DefaultExt = ".png",
            Filter = "Png files (.png)|*.png"
        };

        var result = dialog.ShowDialog();

        // ShowDialog returns a nullable bool, and cancelling returns false, so the previous path
        // is kept.
        if (result == true)
        {
            LogoImageLocation = dialog.FileName;
        }
    }

    /// <summary>
    /// Clearing or refilling the collection recomputes the flag from the items. All() on an empty
    /// collection returns true, which is why the guard is needed to stop that value from selecting
    /// items.
    /// </summary>
    private void TradePermissions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        syncingSelectAll = true;
        SelectAllTradePermissions = TradePermissions.All(a => a.IsSelected);
        syncingSelectAll = false;
    }

    private void AccountantPermissions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        syncingSelectAll = true;
        SelectAllAccountingPermissions = AccountantPermissions.All(a => a.IsSelected);
        syncingSelectAll = false;
    }

    /// <summary>
    /// When the user toggles a select-all flag, the new value is copied onto every permission in
    /// that category. Changes to any other property are ignored here.
    /// </summary>
    private void SettingsDViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Skips changes that the CollectionChanged handlers make themselves.
        if (syncingSelectAll) return;
        if (e.PropertyName == nameof(SelectAllAccountingPermissions))
        {
            AccountantPermissions.ForEach(a => a.IsSelected = SelectAllAccountingPermissions);
            // Refresh makes the list show the changed IsSelected values. Any exception it raises
            // is ignored, so the toggle still takes effect.
            try { AccountantPermissions.Refresh(); }
            catch { }
        }
        else if (e.PropertyName == nameof(SelectAllTradePermissions))
        {
            TradePermissions.ForEach(a => a.IsSelected = SelectAllTradePermissions);
            try { TradePermissions.Refresh(); }
            catch { }
        }
    }

    /// <summary>
    /// Company details live in the same settings list, so submitting them saves every setting in
    /// one call.
    /// </summary>
    private void SubmitCompanySettings()
    {
        UpdateSettings();
    }

    /// <summary>
    /// Builds a new TrUserCashierSettings from the current selections, with null ids for empty
    /// choices, and saves it through the user service. It then saves the user as well, including
    /// the IsCashier flag.
    /// </summary>
    private void UpdateUserCashierSettings()
    {
        if (User is null) return;

        // When the branch account carries a People float, a branch person is required, and the
        // save stops with a warning.
        if (HasPersonFloatInShobe && ShobePerson is null)
        {
            dialogService.ShowMessageDialog("هشدار", "شخص کدینگ شعبه انتخاب نشده است");
            return;
        }

        var tankhahCashAccountId = TankhahCashAccount?.Account?.Id;
        var tankhahCardAccountId = TankhahCardAccount?.Account?.Id;

        User.IsCashier = IsCashier;

        // Copies the selected person's group and item into a new DTO. When Person is null, both
        // ids below become null.
        var g = new FloatItemGroupDto() { FloatGroup = Person?.FloatGroup, FloatItem = Person?.FloatItem };

        // The record is keyed by UserId. Each field stores only the Account.Id or float ids of the
        // chosen item.
        TrUserCashierSettings userCashierSettings = new()
        {
            FloatItemId = g?.FloatItem?.Id,
            FloatGroupId = g?.FloatGroup?.Id,
            WarehouseId = Warehouse?.Id,

            UserId = User.Id,

            TankhahCashAccountId = tankhahCashAccountId,
            TankhahCardAccountId = tankhahCardAccountId,

            FirstPosAccountId = FirstPosAccount?.Account?.Id,
            SecondPosAccountId = SecondPosAccount?.Account?.Id,
            ThirdPosAccountId = ThirdPosAccount?.Account?.Id,

            CardToCardSellAccountId = CardToCardSellAccount?.Account?.Id,
            CashSellAccountId = CashSellAccount?.Account?.Id,
            VitrinAccountId = VitrinAccount?.Account?.Id,
            SnappAccountId = SnappAccount?.Account?.Id,
            DigiJetAccountId = DigiJetAccount?.Account?.Id,
            ShobeAccountId = ShobeAccount?.Account?.Id,
            ShobePersonId = ShobePerson?.FloatItem.Id,
            ShobePersonGroupId = ShobePerson?.FloatGroup.Id,
            ShobeCostCenterGroupId = ShobeCostCenter?.FloatGroup?.Id,
            ShobeCostCenterId = ShobeCostCenter?.FloatItem?.Id,
            
            MarketerGroupId = MarketerGroup?.Id,
            MarketerId = Marketer?.Id,
        };

        // The returned settings are attached to the user before UpdateUser runs, so the user that
        // gets saved carries them.
        User.UserCashierSettings = userService.UpdateUserCashierSettings(userCashierSettings);

        // Assigning the returned user runs the User setter again, which reloads every edit and
        // cashier field from the saved data.
        User = userService.UpdateUser(User);
    }

    /// <summary>
    /// Each setting key is updated if its row already exists, and a new row is added if not. The
    /// whole list is saved, then reloaded from the service's reply.
    /// </summary>
    private async void UpdateSettings()
    {
        // There is nothing to update before OnDialogOpened has loaded settings, or if the service
        // returned none.
        if (settings is null || !settings.Any())
        {
            dialogService.ShowMessageDialog("هشدار", "تنظیمات یافت نشد");
            return;
        }

        // Requires exactly one CheckInventory row, because Single throws when there are none or
        // more than one. Unlike the other keys, this one is never added.
        settings.Single(a => a.Key == "CheckInventory").BoolValue = CheckInventory;


        // Tax and Avarez rows are stored per SaleMali entry. Without a selected entry they are not
        // written at all.
        if (SaleMali is not null)
        {
            int multIndex = 100;
            
            if (settings.Any(a => a.Key == "Tax" && a.SaleMaliId == SaleMali.Id))
            {
                // Turns the displayed figure back into the stored fraction. For example, 9 becomes
                // 0.09.
                settings.First(a => a.Key == "Tax" && a.SaleMaliId == SaleMali.Id).DecimalValue = Tax / multIndex;
            }
            else
            {
                settings.Add(new MainSettings()
                {
                    Key = "Tax",
                    DecimalValue = Tax / multIndex,
                    SaleMaliId = SaleMali.Id
                });
            }

            if (settings.Any(a => a.Key == "Avarez" && a.SaleMaliId == SaleMali.Id))
            {
                settings.First(a => a.Key == "Avarez" && a.SaleMaliId == SaleMali.Id).DecimalValue = Avarez / multIndex;
            }
            else
            {
                settings.Add(new MainSettings()
                {
                    Key = "Avarez",
                    DecimalValue = Avarez / multIndex,
                    SaleMaliId = SaleMali.Id
                });
            }
        }

        // The keys from here on have no SaleMaliId, so there is one row per key. Single still
        // throws if the key appears twice.
        if (settings.Any(a => a.Key == "LockCashierUser"))
        {
            settings.Single(a => a.Key == "LockCashierUser").BoolValue = LockCashierUser;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "LockCashierUser", BoolValue = LockCashierUser });
        }

        if (settings.Any(a => a.Key == "DocFirstSignature"))
        {
            settings.Single(a => a.Key == "DocFirstSignature").StringValue = DocFirstSignature;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "DocFirstSignature", StringValue = DocFirstSignature });
        }
        if (settings.Any(a => a.Key == "DocSecondSignature"))
        {
            settings.Single(a => a.Key == "DocSecondSignature").StringValue = DocSecondSignature;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "DocSecondSignature", StringValue = DocSecondSignature });
        }
        if (settings.Any(a => a.Key == "DocThirdSignature"))
        {
            settings.Single(a => a.Key == "DocThirdSignature").StringValue = DocThirdSignature;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "DocThirdSignature", StringValue = DocThirdSignature });
        }




        if (settings.Any(a => a.Key == "IsFromBeforeByDefault"))
        {
            settings.Single(a => a.Key == "IsFromBeforeByDefault").BoolValue = IsFromBeforeByDefault;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "IsFromBeforeByDefault", BoolValue = IsFromBeforeByDefault });
        }


        if (settings.Any(a => a.Key == "EvaluateTaxInCashier"))
        {
            settings.Single(a => a.Key == "EvaluateTaxInCashier").BoolValue = EvaluateTaxInCashier;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "EvaluateTaxInCashier", BoolValue = EvaluateTaxInCashier });
        }

        if (settings.Any(a => a.Key == "CompName"))
        {
            settings.Single(a => a.Key == "CompName").StringValue = CompName;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "CompName", StringValue = CompName });
        }

        if (settings.Any(a => a.Key == "TaxAccount"))
        {
            settings.Single(a => a.Key == "TaxAccount").StringValue = TaxAccount;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "TaxAccount", StringValue = TaxAccount });
        }

        if (settings.Any(a => a.Key == "DisableSellFactorDate"))
        {
            settings.Single(a => a.Key == "DisableSellFactorDate").BoolValue = DisableSellFactorDate;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "DisableSellFactorDate", BoolValue = DisableSellFactorDate });
        }

        if (settings.Any(a => a.Key == "EnableRemainingInInformalSellFactor"))
        {
            settings.Single(a => a.Key == "EnableRemainingInInformalSellFactor").BoolValue = EnableRemainingInInformalSellFactor;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "EnableRemainingInInformalSellFactor", BoolValue = EnableRemainingInInformalSellFactor });
        }

        if (settings.Any(a => a.Key == "IsFormalAsDefault"))
        {
            settings.Single(a => a.Key == "IsFormalAsDefault").BoolValue = IsFormalAsDefault;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "IsFormalAsDefault", BoolValue = IsFormalAsDefault });
        }

        if (settings.Any(a => a.Key == "EnableRemainingInFormalSellFactor"))
        {
            settings.Single(a => a.Key == "EnableRemainingInFormalSellFactor").BoolValue = EnableRemainingInFormalSellFactor;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "EnableRemainingInFormalSellFactor", BoolValue = EnableRemainingInFormalSellFactor });
        }

        if (settings.Any(a => a.Key == "CompEcoNumber"))
        {
            settings.Single(a => a.Key == "CompEcoNumber").StringValue = CompEcoNumber;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "CompEcoNumber", StringValue = CompEcoNumber });
        }

        if (settings.Any(a => a.Key == "CompSabt"))
        {
            settings.Single(a => a.Key == "CompSabt").StringValue = CompSabt;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "CompSabt", StringValue = CompSabt });
        }

        if (settings.Any(a => a.Key == "CompPhone"))
        {
            settings.Single(a => a.Key == "CompPhone").StringValue = CompPhone;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "CompPhone", StringValue = CompPhone });
        }

        if (settings.Any(a => a.Key == "CompPostalCode"))
        {
            settings.Single(a => a.Key == "CompPostalCode").StringValue = CompPostalCode;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "CompPostalCode", StringValue = CompPostalCode });
        }

        if (settings.Any(a => a.Key == "CompSabtNum"))
        {
            settings.Single(a => a.Key == "CompSabtNum").StringValue = CompSabtNum;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "CompSabtNum", StringValue = CompSabtNum });
        }

        if (settings.Any(a => a.Key == "CompAddress"))
        {
            settings.Single(a => a.Key == "CompAddress").StringValue = CompAddress;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "CompAddress", StringValue = CompAddress });
        }

        if (settings.Any(a => a.Key == "LogoImageLocation"))
        {
            settings.Single(a => a.Key == "LogoImageLocation").StringValue = LogoImageLocation;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "LogoImageLocation", StringValue = LogoImageLocation });
        }

        if (settings.Any(a => a.Key == "FirstCustomMessage"))
        {
            settings.Single(a => a.Key == "FirstCustomMessage").StringValue = FirstCustomMessage;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "FirstCustomMessage", StringValue = FirstCustomMessage });
        }

        if (settings.Any(a => a.Key == "SecondCustomMessage"))
        {
            settings.Single(a => a.Key == "SecondCustomMessage").StringValue = SecondCustomMessage;
        }
        else
        {
            settings.Add(new MainSettings() { Key = "SecondCustomMessage", StringValue = SecondCustomMessage });
        }

        // The saved list replaces the local one, so rows added above come back with whatever the
        // service sets on them.
        settings = (await userService.UpdateSettings(settings)).ToList();

        // Refreshes the bound properties from the saved rows. With a SaleMali selected, Tax and
        // Avarez are read for that entry.
        SetSettingValues(settings);

        // Publishes the saved rows to the shared ConstValues.Settings, which the SaleMali setter
        // and other code read.
        ConstValues.Settings = settings;

        dialogService.ShowMessageDialog("پیغام", "تنظیمات با موفقیت ذخیره شدند");
    }

    /// <summary>
    /// Copies each known key into its property. A missing key gives false for flags, 0 for Tax and
    /// Avarez, an empty string for TaxAccount and null for other strings.
    /// </summary>
    private void SetSettingValues(List<MainSettings> settings)
    {
        TaxAccount = settings?.FirstOrDefault(a => a.Key == "TaxAccount")?.StringValue ?? string.Empty;
        CheckInventory = settings?.FirstOrDefault(a => a.Key == "CheckInventory")?.BoolValue ?? false;
        // With no SaleMali selected, the first Tax row of any entry is used. The stored fraction
        // is scaled by 100, so 0.09 shows as 9.
        Tax = settings?.FirstOrDefault(a => a.Key == "Tax" && (SaleMali == null || a.SaleMaliId == SaleMali.Id))?.DecimalValue * 100 ?? default;
        Avarez = settings?.FirstOrDefault(a => a.Key == "Avarez" && (SaleMali == null || a.SaleMaliId == SaleMali.Id))?.DecimalValue * 100 ?? default;
        CompName = settings?.FirstOrDefault(a => a.Key == "CompName")?.StringValue;
        CompEcoNumber = settings?.FirstOrDefault(a => a.Key == "CompEcoNumber")?.StringValue;
        CompSabt = settings?.FirstOrDefault(a => a.Key == "CompSabt")?.StringValue;
        CompPhone = settings?.FirstOrDefault(a => a.Key == "CompPhone")?.StringValue;
        CompPostalCode = settings?.FirstOrDefault(a => a.Key == "CompPostalCode")?.StringValue;
        CompSabtNum = settings?.FirstOrDefault(a => a.Key == "CompSabtNum")?.StringValue;
        CompAddress = settings?.FirstOrDefault(a => a.Key == "CompAddress")?.StringValue;

        DisableSellFactorDate = settings?.FirstOrDefault(a => a.Key == "DisableSellFactorDate")?.BoolValue ?? false;
        EvaluateTaxInCashier = settings?.FirstOrDefault(a => a.Key == "EvaluateTaxInCashier")?.BoolValue ?? false;
        EnableRemainingInInformalSellFactor = settings?.FirstOrDefault(a => a.Key == "EnableRemainingInInformalSellFactor")?.BoolValue ?? false;
        IsFormalAsDefault = settings?.FirstOrDefault(a => a.Key == "IsFormalAsDefault")?.BoolValue ?? false;
        EnableRemainingInFormalSellFactor = settings?.FirstOrDefault(a => a.Key == "EnableRemainingInFormalSellFactor")?.BoolValue ?? false;
        IsFromBeforeByDefault = settings?.FirstOrDefault(a => a.Key == "IsFromBeforeByDefault")?.BoolValue ?? false;

 
        DocFirstSignature = settings?.FirstOrDefault(a => a.Key == "DocFirstSignature")?.StringValue;
        DocSecondSignature = settings?.FirstOrDefault(a => a.Key == "DocSecondSignature")?.StringValue;
        DocThirdSignature = settings?.FirstOrDefault(a => a.Key == "DocThirdSignature")?.StringValue;

        LockCashierUser = settings?.FirstOrDefault(a => a.Key == "LockCashierUser")?.BoolValue ?? false;

        LogoImageLocation = settings?.FirstOrDefault(a => a.Key == "LogoImageLocation")?.StringValue;
        FirstCustomMessage = settings?.FirstOrDefault(a => a.Key == "FirstCustomMessage")?.StringValue;
        SecondCustomMessage = settings?.FirstOrDefault(a => a.Key == "SecondCustomMessage")?.StringValue;
    }

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// Loads every lookup list, then the permissions and settings, and hides the progress indicator
    /// at the end.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        // Settings are loaded first. They are only copied into properties after the permission
        // lists are built.
        settings = (await userService.GetSettings()).ToList();

        Users.AddRange(userService.GetUsers().Result);
        var persons = await floatService.GetFloatItemGroups(FloatTypes.People);
        SaleMalis.AddRange(userService.GetSaleMalis().Result);
        var warehouses = await warehouseService.GetWarehouses();
        var accs = await accountService.GetRawAccountsWithParent(true);
        var users = userService.GetUsers().Result;
        var roles = userService.GetRoles();
        var permissionsRes = userService.GetPermissions();
        // Both lookups must be in place before anything assigns ShobeAccount or User. Those
        // setters read them.
        this.floatGroupAccounts = (await accountService.GetFloatGroupAccounts()).Result;
        this.floatItemGroupDtos = (await accountService.GetFloatItemGroupDtos()).Result;

        ShobeCostCenters.AddRange(await floatService.GetFloatItemGroups(FloatTypes.CostCenter));
        Persons.AddRange(persons);
        Warehouses.AddRange(warehouses.Result);
        // Only leaf accounts are offered, meaning those with null or empty Children, sorted by
        // account code.
        Accounts.AddRange(accs.Result.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));
        Roles.AddRange(roles);
        permissions.AddRange(permissionsRes);
        // Sorting permissions into categories raises the CollectionChanged handlers, which set the
        // select-all flags from the current ticks.
        SetPermissionCategories(permissions);
        SetSettingValues(settings);
        // Marketer groups come straight from the database context, together with their items and
        // marketers, because the MarketerGroup setter reads those navigation properties.
        MarketerGroups.AddRange(await context.TrMarketerGroups.AsSplitQuery().Include(a=>a.MarketerGroupItems).ThenInclude(a=>a.Marketer).ToListAsync());
        locked = false;
        // Turning this off tells the view that loading has finished.
        ShowProgress = false;
    }

    /// <summary>
    /// Writes the edited name, credit limits and currently ticked permissions into the selected
    /// role, then saves it.
    /// </summary>
    private void EditRole()
    {
        if (Role is null) return;

        Role.Name = EditedRoleName;
        Role.BuyCredit = BuyCredit;
        Role.SellCredit = SellCredit;
        Role.BuyRequestCredit = BuyRequestCredit;
        Role.ApproveBuyRequestCredit = ApproveBuyRequestCredit;
        // The role's permission links are replaced with new MainRolePermissions built from the
        // ticks in all four categories.
        Role.RolePermissions = GetSelectedPermissions();

        // Assigning the returned role runs the Role setter again, which reloads the ticks and
        // fields from what was saved.
        Role = userService.UpdateRole(Role);

        // Tells the Roles list that this item changed, so bound views show the new values.
        Roles.NotifyItemUpdated(Role);
    }

    /// <summary>
    /// Creates a role from Name, the credit fields and the ticked permissions. It does nothing if
    /// the name is empty or already used.
    /// </summary>
    private void AddRole()
    {
        if (string.IsNullOrEmpty(Name)) return;
        // Names are compared exactly, so names that differ only in letter case count as different.
        if (Roles.Any(a => a.Name == Name)) return;

        MainRoles role = new()
        {
            Name = Name,
            RolePermissions = GetSelectedPermissions(),
            BuyCredit = BuyCredit,
            SellCredit = SellCredit,
            BuyRequestCredit = BuyRequestCredit,
            ApproveBuyRequestCredit = ApproveBuyRequestCredit
        };

        role = userService.InsertRole(role);
        Roles.Add(role);

        // Name is shared with AddUser, so clearing it here also clears the user name field.
        Name = string.Empty;
    }

    /// <summary>
    /// Gathers the ticked permissions from every category into new link entities. Each link carries
    /// only the Permission, with no role set.
    /// </summary>
    private ICollection<MainRolePermissions> GetSelectedPermissions()
    {
        List<MainPermissions> permissions = new();

        permissions.AddRange(AccountantPermissions.Where(a => a.IsSelected).Select(a => a.Permission));
        permissions.AddRange(TradePermissions.Where(a => a.IsSelected).Select(a => a.Permission));
        permissions.AddRange(ProductionPermissions.Where(a => a.IsSelected).Select(a => a.Permission));
        permissions.AddRange(ExchequerPermissions.Where(a => a.IsSelected).Select(a => a.Permission));

        return permissions.Select(a => new MainRolePermissions()
        {
            Permission = a
        }).ToList();
    }

    /// <summary>
    /// Splits permissions into the four collections by PermissionUnit. List goes to accountant,
    /// Report to trade, Cashier to exchequer and Dashboard to production. Permissions with any
    /// other unit are left out.
    /// </summary>
    private void SetPermissionCategories(IEnumerable<PermissionDto> permissions)
    {
        // All four collections are cleared first, so calling this again, as UpdatePermissions
        // does, does not duplicate items.
        AccountantPermissions.Clear();
        TradePermissions.Clear();
        ExchequerPermissions.Clear();
        ProductionPermissions.Clear();

        AccountantPermissions
            .AddRange(permissions
                .Where(a =>
                    a.Permission.PermissionUnit == PermissionUnits.List));

        TradePermissions
            .AddRange(permissions
                .Where(a =>
                    a.Permission.PermissionUnit == PermissionUnits.Report));

        ExchequerPermissions
            .AddRange(permissions
                .Where(a =>
                    a.Permission.PermissionUnit == PermissionUnits.Cashier));

        ProductionPermissions
            .AddRange(permissions
                .Where(a =>
                    a.Permission.PermissionUnit == PermissionUnits.Dashboard));
    }

    /// <summary>
    /// Saves the edited name, role, password and report flag onto the selected User, then clears
    /// the edit fields. A User must already be selected.
    /// </summary>
    private void EditUser()
    {
        if (string.IsNullOrEmpty(EditedName)) return;
        // A password of zero or below means the field was not filled in, so nothing is saved.
        if (EditedPassword <= 0) return;
        if (EditedRole is null) return;

        User.Name = EditedName;
        User.Role = EditedRole;
        User.Password = EditedPassword;
        User.IsJustBreakingReport = EditedIsJustBreakingReport;

        // Assigning the returned user runs the User setter, which refills the edit fields from the
        // saved data before the lines below clear them.
        User = userService.UpdateUser(User);

        Users.NotifyItemUpdated(User);

        EditedPassword = 0;
        EditedRole = null;
        EditedName = string.Empty;
        EditedIsJustBreakingReport = false;
    }

    /// <summary>
    /// Creates a user from Name, Password, Role and the report flag, adds it to Users, and resets
    /// the input fields.
    /// </summary>
    private void AddUser()
    {
        if (string.IsNullOrEmpty(Name)) return;
        if (Password <= 0) return;
        if (Role is null) return;

        MainUsers user = new()
        {
            Name = Name,
            Role = Role,
            Password = Password,
            IsJustBreakingReport = IsJustBreakingReport
        };

        // The list gets the user returned by the service, not the object built here.
        user = userService.InsertUser(user);
        Users.Add(user);

        Password = 0;
        // Clearing Role does not reset the credit fields or the permission ticks, because the Role
        // setter returns early on null.
        Role = null;
        Name = string.Empty;
    }
}
