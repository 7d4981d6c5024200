/*
 * Lets a user pick the records and accounts that one settings record refers to, loads any saved
 * settings back into those picks, and saves them through IArgonRepo. OnNavigatedTo fills the
 * lookup collections once, and then Init matches the saved SettingDto ids against items in those
 * collections, so each bound selection holds an instance taken from its own list. Submit runs the
 * reverse path. It refuses to save until every required selection is set, turns the selections
 * into a SettingDto of ids with eleven TransactionSetting entries, and reports the repository
 * result in a dialog. All state lives in the bound properties, which Init writes and Submit reads.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Enums;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Argon.Main.ViewModels;

/// <summary>
/// Implements INavigationAware so that Prism calls OnNavigatedTo, which is where all repository
/// reads start; the constructor itself reads nothing from the repository.
/// </summary>
internal class ArgonSettingViewModel : ViewModelBase, INavigationAware
{
    private MainSaleMali saleMali;

    private MainUsers user;

    private TrWarehouses warehouse;

    private TrCats cat;

    private TrUnits unit;

    private TrProducts product;

    /// <summary>
    /// Person groups for the buy, sell and receive invoice settings; Submit turns each one into the
    /// FloatGroupId of one InvoiceSetting, and Init restores it from that id.
    /// </summary>
    private FloatGroups buyPersonGroup;

    private FloatGroups sellPersonGroup;

    private FloatGroups receivePersonGroup;
    private FloatGroups servicePersonGroup;

    /// <summary>
    /// Each transaction type has a Bed account and a Bes account; Submit stores only the wrapped
    /// Account.Id of each, and both accounts of every pair are required before saving.
    /// </summary>
    private AccountDto reygiriBedAccount;
    private AccountDto reygiriBesAccount;
    private AccountDto bardashtFeeBedAccount;
    private AccountDto bardashtFeeBesAccount;
    private AccountDto varizFeeBedAccount;
    private AccountDto varizFeeBesAccount;
    private AccountDto bardashtBedAccount;
    private AccountDto bardashtBesAccount;
    private AccountDto reyBaradshtBedAccount;
    private AccountDto reyBaradshtBesAccount;
    private AccountDto bardashtBargashtFeeBedAccount;
    private AccountDto bardashtBargashtFeeBesAccount;
    private AccountDto sellFeeBedAccount;
    private AccountDto sellFeeBesAccount;
    private AccountDto receiveBedAccount;
    private AccountDto receiveBesAccount;
    private AccountDto payBedAccount;
    private AccountDto payBesAccount;
    private AccountDto referralBedAccount;
    private AccountDto hedgingBedAccount;
    private AccountDto referralBesAccount;
    private AccountDto hedgingBesAccount;

    /// <summary>
    /// Nullable flags, one per transaction type. Null is read as false everywhere through
    /// GetValueOrDefault, so an untouched flag does not demand a side or a group.
    /// </summary>
    private bool? hasReygiriPerson;
    private bool? hasBardashtFeePerson;
    private bool? hasVarizFeePerson;
    private bool? hasBardashtPerson;
    private bool? hasReyBaradshtPerson;
    private bool? hasBardashtBargashtFeePerson;
    private bool? hasSellFeePerson;
    private bool? hasReceivePerson;
    private bool? hasPayPerson;
    private bool? hasRefferalPerson;
    private bool? hasHedgingPerson;

    /// <summary>
    /// Each holds one of the Sides strings or null. Submit maps only the first Sides entry to
    /// PersonSides.Bed; every other value, including null or empty, becomes PersonSides.Bes.
    /// </summary>
    private string reygiriSide;
    private string bardashtFeeSide;
    private string varizFeeSide;
    private string bardashtSide;
    private string reyBaradshtSide;
    private string bardashtBargashtFeeSide;
    private string sellFeeSide;
    private string receiveSide;
    private string paySide;
    private string referralSide;
    private string hedgingSide;

    /// <summary>
    /// Groups per transaction type. Submit requires one only when the matching has-person flag is
    /// true, but it always passes the group's Id, or null through ?.Id, whatever the flag.
    /// </summary>
    private FloatGroups reygiriPersonGroup;
    private FloatGroups bardashtFeePersonGroup;
    private FloatGroups varizFeePersonGroup;
    private FloatGroups bardashtPersonGroup;
    private FloatGroups reyBardashtPersonGroup;
    private FloatGroups bardashtBargashtFeePersonGroup;
    private FloatGroups sellFeePersonGroup;
    /// <summary>
    /// Belongs to the Receive transaction setting and is separate from receivePersonGroup, which
    /// feeds the ReceiveSetting invoice setting.
    /// </summary>
    private FloatGroups recPersonGroup;
    private FloatGroups payPersonGroup;
    private FloatGroups referralPersonGroup;
    private FloatGroups hedgingPersonGroup;

    /// <summary>
    /// Feeds ServiceFactorSettings in Submit and is restored from that setting's FloatGroupId in
    /// Init.
    /// </summary>
    public FloatGroups ServicePersonGroup
    {
        get => servicePersonGroup;
        set => SetProperty(ref servicePersonGroup, value);
    }

    private TrServices service;
    /// <summary>
    /// The selected service's Id becomes the only entry in the saved Services dictionary, under the
    /// key ServiceTypes.OutCom.
    /// </summary>
    public TrServices Service
    {
        get => service;
        set => SetProperty(ref service, value);
    }
    /// <summary>
    /// Built in the constructor from Submit alone, with no can-execute delegate, so the command is
    /// always executable and all validation happens inside Submit.
    /// </summary>
    public DelegateCommand SubmitCommand { get; set; }

    /// <summary>
    /// Lookup lists filled once in OnNavigatedTo. Init picks saved selections out of these same
    /// instances, so each selected value is an element of the list it is bound against.
    /// </summary>
    public ObservableCollection<MainSaleMali> SaleMalis { get; set; } = new();

    public ObservableCollection<MainUsers> Users { get; set; } = new();

    public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();

    public ObservableCollection<TrCats> Cats { get; set; } = new();

    /// <summary>
    /// Unlike the other lists, Products is not loaded from the repository; the Cat setter refills
    /// it from the chosen category each time a category is set.
    /// </summary>
    public ObservableCollection<TrProducts> Products { get; set; } = new();
    public ObservableCollection<TrServices> Services { get; set; } = new();

    public ObservableCollection<TrUnits> Units { get; set; } = new();

    public ObservableCollection<FloatGroups> PersonGroups { get; set; } = new();

    /// <summary>
    /// Repository accounts wrapped in AccountDto; every lookup in Init reads a.Account.Id, and
    /// Submit reads the Account.Id of each selected wrapper.
    /// </summary>
    public ObservableCollection<AccountDto> Accounts { get; set; } = new();

    public ObservableCollection<FloatItems> Persons { get; set; } = new();

    /// <summary>
    /// The two choices for every side selector. Submit compares a side against the first entry to
    /// choose PersonSides.Bed. Init fills sides from GetDescription, and the value shows as
    /// selected only when it equals one of these strings.
    /// </summary>
    public ObservableCollection<string> Sides { get; set; } = new()
    {
        "بدهکار",
        "بستانکار"
    };

    public bool? HasReferralPerson
    {
        get => hasRefferalPerson;
        set => SetProperty(ref hasRefferalPerson, value);
    }
    public bool? HasHedgingPerson
    {
        get => hasHedgingPerson;
        set => SetProperty(ref hasHedgingPerson, value);
    }

    private FloatItems person;
    /// <summary>
    /// Its Id goes into CommonSetting along with the sale, user and warehouse ids, and Init
    /// restores it from Setting.RobotId.
    /// </summary>
    public FloatItems Person
    {
        get => person;
        set => SetProperty(ref person, value);
    }

    public FloatGroups ReygiriPersonGroup
    {
        get => reygiriPersonGroup;
        set => SetProperty(ref reygiriPersonGroup, value);
    }

    public FloatGroups ReferralPersonGroup
    {
        get => referralPersonGroup;
        set => SetProperty(ref referralPersonGroup, value);
    }

    public FloatGroups HedgingPersonGroup
    {
        get => hedgingPersonGroup;
        set => SetProperty(ref hedgingPersonGroup, value);
    }

    public FloatGroups BardashtFeePersonGroup
    {
        get => bardashtFeePersonGroup;
        set => SetProperty(ref bardashtFeePersonGroup, value);
    }

    public FloatGroups VarizFeePersonGroup
    {
        get => varizFeePersonGroup;
        set => SetProperty(ref varizFeePersonGroup, value);
    }

    public FloatGroups BardashtPersonGroup
    {
        get => bardashtPersonGroup;
        set => SetProperty(ref bardashtPersonGroup, value);
    }

    public FloatGroups ReyBardashtPersonGroup
    {
        get => reyBardashtPersonGroup;
        set => SetProperty(ref reyBardashtPersonGroup, value);
    }

    public FloatGroups BardashtBargashtFeePersonGroup
    {
        get => bardashtBargashtFeePersonGroup;
        set => SetProperty(ref bardashtBargashtFeePersonGroup, value);
    }

    public FloatGroups SellFeePersonGroup
    {
        get => sellFeePersonGroup;
        set => SetProperty(ref sellFeePersonGroup, value);
    }

    /// <summary>
    /// Bound to the Receive transaction type, not to the receive invoice setting, which uses
    /// ReceivePersonGroup instead.
    /// </summary>
    public FloatGroups RecPersonGroup
    {
        get => recPersonGroup;
        set => SetProperty(ref recPersonGroup, value);
    }

    public FloatGroups PayPersonGroup
    {
        get => payPersonGroup;
        set => SetProperty(ref payPersonGroup, value);
    }

    public string ReygiriSide
    {
        get => reygiriSide;
        set => SetProperty(ref reygiriSide, value);
    }
    public string ReferralSide
    {
        get => referralSide;
        set => SetProperty(ref referralSide, value);
    }

    public string HedgingSide
    {
        get => hedgingSide;
        set => SetProperty(ref hedgingSide, value);
    }

    public string BardashtFeeSide
    {
        get => bardashtFeeSide;
        set => SetProperty(ref bardashtFeeSide, value);
    }

    public string VarizFeeSide
    {
        get => varizFeeSide;
        set => SetProperty(ref varizFeeSide, value);
    }

    public string BardashtSide
    {
        get => bardashtSide;
        set => SetProperty(ref bardashtSide, value);
    }

    public string ReyBardashtSide
    {
        get => reyBaradshtSide;
        set => SetProperty(ref reyBaradshtSide, value);
    }

    public string BardashtBargashtFeeSide
    {
        get => bardashtBargashtFeeSide;
        set => SetProperty(ref bardashtBargashtFeeSide, value);
    }

    public string SellFeeSide
    {
        get => sellFeeSide;
        set => SetProperty(ref sellFeeSide, value);
    }

    public string ReceiveSide
    {
        get => receiveSide;
        set => SetProperty(ref receiveSide, value);
    }

    public string PaySide
    {
        get => paySide;
        set => SetProperty(ref paySide, value);
    }

    public bool? HasReygiriPerson
    {
        get => hasReygiriPerson;
        set => SetProperty(ref hasReygiriPerson, value);
    }

    public bool? HasBardashtFeePerson
    {
        get => hasBardashtFeePerson;
        set => SetProperty(ref hasBardashtFeePerson, value);
    }

    public bool? HasVarizFeePerson
    {
        get => hasVarizFeePerson;
        set => SetProperty(ref hasVarizFeePerson, value);
    }

    public bool? HasBardashtPerson
    {
        get => hasBardashtPerson;
        set => SetProperty(ref hasBardashtPerson, value);
    }

    public bool? HasReyBaradshtPerson
    {
        get => hasReyBaradshtPerson;
        set => SetProperty(ref hasReyBaradshtPerson, value);
    }

    public bool? HasBardashtBargashtFeePerson
    {
        get => hasBardashtBargashtFeePerson;
        set => SetProperty(ref hasBardashtBargashtFeePerson, value);
    }

    public bool? HasSellFeePerson
    {
        get => hasSellFeePerson;
        set => SetProperty(ref hasSellFeePerson, value);
    }

    public bool? HasReceivePerson
    {
        get => hasReceivePerson;
        set => SetProperty(ref hasReceivePerson, value);
    }

    public bool? HasPayPerson
    {
        get => hasPayPerson;
        set => SetProperty(ref hasPayPerson, value);
    }

    public AccountDto ReygiriBedAccount
    {
        get => reygiriBedAccount;
        set => SetProperty(ref reygiriBedAccount, value);
    }

    public AccountDto ReygiriBesAccount
    {
        get => reygiriBesAccount;
        set => SetProperty(ref reygiriBesAccount, value);
    }

    public AccountDto ReferralBedAccount
    {
        get => referralBedAccount;
        set => SetProperty(ref referralBedAccount, value);
    }

    public AccountDto ReferralBesAccount
    {
        get => referralBesAccount;
        set => SetProperty(ref referralBesAccount, value);
    }

    public AccountDto HedgingBedAccount
    {
        get => hedgingBedAccount;
        set => SetProperty(ref hedgingBedAccount, value);
    }

    public AccountDto HedgingBesAccount
    {
        get => hedgingBesAccount;
        set => SetProperty(ref hedgingBesAccount, value);
    }

    public AccountDto BardashtFeeBedAccount
    {
        get => bardashtFeeBedAccount;
        set => SetProperty(ref bardashtFeeBedAccount, value);
    }

    public AccountDto BardashtFeeBesAccount
    {
        get => bardashtFeeBesAccount;
        set => SetProperty(ref bardashtFeeBesAccount, value);
    }

    public AccountDto VarizFeeBedAccount
    {
        get => varizFeeBedAccount;
        set => SetProperty(ref varizFeeBedAccount, value);
    }

    public AccountDto VarizFeeBesAccount
    {
        get => varizFeeBesAccount;
        set => SetProperty(ref varizFeeBesAccount, value);
    }

    public AccountDto BardashtBedAccount
    {
        get => bardashtBedAccount;
        set => SetProperty(ref bardashtBedAccount, value);
    }

    public AccountDto BardashtBesAccount
    {
        get => bardashtBesAccount;
        set => SetProperty(ref bardashtBesAccount, value);
    }

    public AccountDto ReyBardashtBedAccount
    {
        get => reyBaradshtBedAccount;
        set => SetProperty(ref reyBaradshtBedAccount, value);
    }

    public AccountDto ReyBardashtBesAccount
    {
        get => reyBaradshtBesAccount;
        set => SetProperty(ref reyBaradshtBesAccount, value);
    }

    public AccountDto BardashtBargashtFeeBedAccount
    {
        get => bardashtBargashtFeeBedAccount;
        set => SetProperty(ref bardashtBargashtFeeBedAccount, value);
    }

    public AccountDto BardashtBargashtFeeBesAccount
    {
        get => bardashtBargashtFeeBesAccount;
        set => SetProperty(ref bardashtBargashtFeeBesAccount, value);
    }

    public AccountDto SellFeeBedAccount
    {
        get => sellFeeBedAccount;
        set => SetProperty(ref sellFeeBedAccount, value);
    }

    public AccountDto SellFeeBesAccount
    {
        get => sellFeeBesAccount;
        set => SetProperty(ref sellFeeBesAccount, value);
    }

    public AccountDto ReceiveBedAccount
    {
        get => receiveBedAccount;
        set => SetProperty(ref receiveBedAccount, value);
    }

    public AccountDto ReceiveBesAccount
    {
        get => receiveBesAccount;
        set => SetProperty(ref receiveBesAccount, value);
    }

    public AccountDto PayBedAccount
    {
        get => payBedAccount;
        set => SetProperty(ref payBedAccount, value);
    }

    public AccountDto PayBesAccount
    {
        get => payBesAccount;
        set => SetProperty(ref payBesAccount, value);
    }

    public FloatGroups BuyPersonGroup
    {
        get => buyPersonGroup;
        set => SetProperty(ref buyPersonGroup, value);
    }

    public FloatGroups SellPersonGroup
    {
        get => sellPersonGroup;
        set => SetProperty(ref sellPersonGroup, value);
    }

    public FloatGroups ReceivePersonGroup
    {
        get => receivePersonGroup;
        set => SetProperty(ref receivePersonGroup, value);
    }

    public TrUnits Unit
    {
        get => unit;
        set => SetProperty(ref unit, value);
    }

    public TrProducts Product
    {
        get => product;
        set => SetProperty(ref product, value);
    }

    /// <summary>
    /// Choosing a category replaces the Products list, so Product has to be chosen after Cat; Init
    /// keeps that order when it restores both.
    /// </summary>
    public TrCats Cat
    {
        get => cat;
        set
        {
            // SetProperty runs first, so the cat field already holds the new value while Products
            // is being rebuilt.
            SetProperty(ref cat, value);
            // The list is cleared even when the same category is set again, so it is always
            // rebuilt from the current category's Products.
            Products.Clear();
            // A null category leaves Products empty. Any previously selected Product is then no
            // longer an element of the list.
            if (value != null)
                Products.AddRange(value.Products);
        }
    }

    public TrWarehouses Warehouse
    {
        get => warehouse;
        set => SetProperty(ref warehouse, value);
    }

    public MainUsers User
    {
        get => user;
        set => SetProperty(ref user, value);
    }

    public MainSaleMali SaleMali
    {
        get => saleMali;
        set => SetProperty(ref saleMali, value);
    }

    private readonly IArgonRepo repo;
    private readonly IDialogService dialogService;
    /// <summary>
    /// Set only after the lists and Init have finished. Later navigations to this reused instance
    /// then skip the load, which would otherwise append a second copy of every lookup item and
    /// overwrite the user's current selections.
    /// </summary>
    private bool isLoad = false;

    /// <summary>
    /// Only wires the command, the dependencies and the title; data loading waits until navigation
    /// reaches OnNavigatedTo.
    /// </summary>
    public ArgonSettingViewModel(IArgonRepo repo, IDialogService dialogService)
    {
        SubmitCommand = new DelegateCommand(Submit);

        this.repo = repo;
        this.dialogService = dialogService;
        Title = "تنظیمات آوین";
    }

    /// <summary>
    /// Runs as the action of SubmitCommand, so it returns nothing to its caller and reports every
    /// outcome through dialogService message dialogs.
    /// </summary>
    private async void Submit()
    {
        // Every plain selection and both accounts of each of the eleven transaction types are
        // required. A side and a person group are required only for types whose has-person flag is
        // true. For example, HasPayPerson null with PaySide empty passes, while HasPayPerson true
        // with PayPersonGroup null fails the check.
        if (Service == null || ServicePersonGroup == null ||
            SaleMali == null || User == null || Warehouse == null || Cat == null || Product == null
            || Unit == null || BuyPersonGroup == null || SellPersonGroup == null || ReceivePersonGroup == null || Person == null
            || ReygiriBedAccount == null || ReygiriBesAccount == null ||
            (HasReygiriPerson.GetValueOrDefault() &&
             (string.IsNullOrEmpty(ReygiriSide) || ReygiriPersonGroup == null)) ||
            BardashtFeeBedAccount == null || BardashtFeeBesAccount == null ||
            (HasBardashtFeePerson.GetValueOrDefault() &&
             (string.IsNullOrEmpty(BardashtFeeSide) || BardashtFeePersonGroup == null)) ||
            VarizFeeBedAccount == null || VarizFeeBesAccount == null ||
            (HasVarizFeePerson.GetValueOrDefault() &&
             (string.IsNullOrEmpty(VarizFeeSide) || VarizFeePersonGroup == null)) ||
            BardashtBedAccount == null || BardashtBesAccount == null ||
            (HasBardashtPerson.GetValueOrDefault() &&
             (string.IsNullOrEmpty(BardashtSide) || BardashtPersonGroup == null)) ||
            BardashtBargashtFeeBedAccount == null || BardashtBargashtFeeBesAccount == null ||
            (HasBardashtBargashtFeePerson.GetValueOrDefault() &&
             (string.IsNullOrEmpty(BardashtBargashtFeeSide) || BardashtBargashtFeePersonGroup == null)) ||
            ReyBardashtBedAccount == null || ReyBardashtBesAccount == null ||
            (HasReyBaradshtPerson.GetValueOrDefault() &&
             (string.IsNullOrEmpty(ReyBardashtSide) || ReyBardashtPersonGroup == null)) ||
            SellFeeBedAccount == null || SellFeeBesAccount == null ||
            (HasSellFeePerson.GetValueOrDefault() &&
             (string.IsNullOrEmpty(SellFeeSide) || SellFeePersonGroup == null)) ||
            ReceiveBedAccount == null || ReceiveBesAccount == null ||
            (HasReceivePerson.GetValueOrDefault() &&
             (string.IsNullOrEmpty(ReceiveSide) || RecPersonGroup == null)) ||
            PayBedAccount == null || PayBesAccount == null ||
            (HasPayPerson.GetValueOrDefault() &&
             (string.IsNullOrEmpty(PaySide) || PayPersonGroup == null)) ||
            ReferralBedAccount == null || ReferralBesAccount == null ||
            (HasReferralPerson.GetValueOrDefault() &&
             (string.IsNullOrEmpty(ReferralSide) || ReferralPersonGroup == null)) ||
            HedgingBedAccount == null || HedgingBesAccount == null ||
            (HasHedgingPerson.GetValueOrDefault() &&
             (string.IsNullOrEmpty(HedgingSide) || HedgingPersonGroup == null))
            )
        {
            // Returns before any settings object is built, so nothing reaches the repository while
            // a required value is missing.
            dialogService.ShowMessageDialog("هشدار", "لطفا تمامی مقادیر خواسته شده را پر کنید");
            return;
        }

        // Only the OutCom product type is written. Its product, unit and category ids are stored
        // together in one Product entry, which Init reads back under the same key.
        var products = new Dictionary<ProductTypes, Product>()
        {
            { ProductTypes.OutCom, new Product(Product.Id, Unit.Id, Cat.Id) }
        };
        // Likewise, a single OutCom service entry is written, and Init reads it back through
        // ServiceTypes.OutCom.
        var services = new Dictionary<ServiceTypes, Service>
        {
            { ServiceTypes.OutCom, new Service(Service.Id) }
        };

        // Builds the DTO from the ids of the selected items only. Each TransactionSetting takes a
        // type, the Bed and Bes account ids, the has-person flag, a side and an optional group id.
        // When a side is unset, the ternary yields PersonSides.Bes, and a missing group passes as
        // null through ?.Id.
        var settings = new SettingDto
        {
            BuyFactorSetting = new InvoiceSetting(BuyPersonGroup.Id),
            ReceiveSetting = new InvoiceSetting(ReceivePersonGroup.Id),
            SellFactorSetting = new InvoiceSetting(SellPersonGroup.Id),
            Products = products,
            Services = services,
            Setting = new CommonSetting(SaleMali.Id, User.Id, Warehouse.Id, Person.Id),
            ServiceFactorSettings = new InvoiceSetting(ServicePersonGroup.Id),
            TransactionSettings = new List<TransactionSetting>
            {
                new(TxTypes.Reygiri, ReygiriBedAccount.Account.Id, ReygiriBesAccount.Account.Id, HasReygiriPerson.GetValueOrDefault()/*وارد کردن شخص*/, ReygiriSide == "بدهکار" ? PersonSides.Bed : PersonSides.Bes, ReygiriPersonGroup?.Id),
                new(TxTypes.FeeBardasht, BardashtFeeBedAccount.Account.Id, BardashtFeeBesAccount.Account.Id, HasBardashtFeePerson.GetValueOrDefault(), BardashtFeeSide == "بدهکار" ? PersonSides.Bed : PersonSides.Bes, BardashtFeePersonGroup?.Id),
                new(TxTypes.FeeVariz, VarizFeeBedAccount.Account.Id, VarizFeeBesAccount.Account.Id, HasVarizFeePerson.GetValueOrDefault(), VarizFeeSide == "بدهکار" ? PersonSides.Bed : PersonSides.Bes, VarizFeePersonGroup?.Id),
                new(TxTypes.Bardasht, BardashtBedAccount.Account.Id, BardashtBesAccount.Account.Id, HasBardashtPerson.GetValueOrDefault(), BardashtSide == "بدهکار" ? PersonSides.Bed : PersonSides.Bes, BardashtPersonGroup?.Id),
                new(TxTypes.ReyBardasht, ReyBardashtBedAccount.Account.Id, ReyBardashtBesAccount.Account.Id, HasReyBaradshtPerson.GetValueOrDefault(), ReyBardashtSide == "بدهکار" ? PersonSides.Bed : PersonSides.Bes, ReyBardashtPersonGroup?.Id),
                new(TxTypes.FeeBardashtBargasht, BardashtBargashtFeeBedAccount.Account.Id, BardashtBargashtFeeBesAccount.Account.Id, HasBardashtBargashtFeePerson.GetValueOrDefault(), BardashtBargashtFeeSide == "بدهکار" ? PersonSides.Bed : PersonSides.Bes, BardashtBargashtFeePersonGroup?.Id),
                new(TxTypes.FeeForoosh, SellFeeBedAccount.Account.Id, SellFeeBesAccount.Account.Id, HasSellFeePerson.GetValueOrDefault(), SellFeeSide == "بدهکار" ? PersonSides.Bed : PersonSides.Bes, SellFeePersonGroup?.Id),
                new(TxTypes.Receive, ReceiveBedAccount.Account.Id, ReceiveBesAccount.Account.Id, HasReceivePerson.GetValueOrDefault(), ReceiveSide == "بدهکار" ? PersonSides.Bed : PersonSides.Bes, RecPersonGroup?.Id),
                new(TxTypes.Pay, PayBedAccount.Account.Id, PayBesAccount.Account.Id, HasPayPerson.GetValueOrDefault(), PaySide == "بدهکار" ? PersonSides.Bed : PersonSides.Bes, PayPersonGroup?.Id),
                new(TxTypes.Referral, ReferralBedAccount.Account.Id, ReferralBesAccount.Account.Id, HasReferralPerson.GetValueOrDefault(), ReferralSide == "بدهکار" ? PersonSides.Bed : PersonSides.Bes, ReferralPersonGroup?.Id),
                new(TxTypes.Hedging, HedgingBedAccount.Account.Id, HedgingBesAccount.Account.Id, HasHedgingPerson.GetValueOrDefault(), HedgingSide == "بدهکار" ? PersonSides.Bed : PersonSides.Bes, HedgingPersonGroup?.Id),
            }
        };

        var result = await repo.InsertSettings(settings);

        // Success needs a non-null result with an Id greater than zero. A null result or an Id of
        // zero or below shows the error dialog instead.
        if (result != null && result.Id > 0)
            dialogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد");
        else
            dialogService.ShowMessageDialog("هشدار", "خطا در انجام عملیات");
    }

    /// <summary>
    /// Returning true makes Prism reuse this instance whenever its view is the navigation target,
    /// which is why the loaded lists and the isLoad flag persist between visits.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    /// <summary>
    /// Nothing is saved or cleared on leaving, so unsaved selections remain on the reused instance
    /// for the next visit.
    /// </summary>
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Loads every lookup list one awaited repository call at a time and then calls Init. Init has
    /// to come last because it selects items out of these lists.
    /// </summary>
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Skips the whole load on later visits once an earlier load has completed.
        if (isLoad)
            return;

        SaleMalis.AddRange(await repo.GetSaleMalis());
        Users.AddRange(await repo.GetUsers());
        Warehouses.AddRange(await repo.GetWarehouses());
        Cats.AddRange(await repo.GetCats());
        Units.AddRange(await repo.GetUnits());
        PersonGroups.AddRange(await repo.GetPersonGroups());
        // Each account is wrapped in a new AccountDto, so Init matches accounts by a.Account.Id
        // rather than by instance.
        Accounts.AddRange((await repo.GetAccounts()).Select(a => new AccountDto { Account = a }));
        Persons.AddRange(await repo.GetPersons());
        Services.AddRange(await repo.GetServices());

        // Awaited so that isLoad is set only after the saved selections have been applied.
        await Init();

        isLoad = true;
    }

    /// <summary>
    /// Copies a saved SettingDto back into the bound selections by matching stored ids against the
    /// loaded lists. When GetSettings returns null, every selection keeps its current value. An id
    /// with no matching item makes FirstOrDefault return null, which Submit's check then reports as
    /// missing.
    /// </summary>
    private async Task Init()
    {
        var settings = await repo.GetSettings();

        if (settings is not null)
        {
            // Expects Setting, the four invoice settings and the OutCom entries of Products and
            // Services to be present. They are dereferenced or indexed without null checks, and
            // indexing a Dictionary with an absent key throws.
            SaleMali = SaleMalis.FirstOrDefault(a => a.Id == settings.Setting.SaleMaliId);
            User = Users.FirstOrDefault(a => a.Id == settings.Setting.UserId);
            Warehouse = Warehouses.FirstOrDefault(a => a.Id == settings.Setting.WarehouseId);
            // Cat is set before Product because the Cat setter rebuilds Products; looking up the
            // product first would search the previous category's list.
            Cat = Cats.FirstOrDefault(a => a.Id == settings.Products[ProductTypes.OutCom].CatId);
            // The person selection is read back from Setting.RobotId.
            Person = Persons.FirstOrDefault(a => a.Id == settings.Setting.RobotId);

            // Searches Products, which now holds only the restored category's products. If the
            // saved product is not in that category, Product ends up null.
            Product = Products.FirstOrDefault(a => a.Id == settings.Products[ProductTypes.OutCom].ProductId);
            Service = Services.FirstOrDefault(a => a.Id == settings.Services[ServiceTypes.OutCom].ServiceId);

            Unit = Units.FirstOrDefault(a => a.Id == settings.Products[ProductTypes.OutCom].UnitId);

            // The four invoice groups are matched against the same PersonGroups list that the
            // transaction groups below use.
            BuyPersonGroup = PersonGroups.FirstOrDefault(a => a.Id == settings.BuyFactorSetting.FloatGroupId);
            SellPersonGroup = PersonGroups.FirstOrDefault(a => a.Id == settings.SellFactorSetting.FloatGroupId);
            ReceivePersonGroup = PersonGroups.FirstOrDefault(a => a.Id == settings.ReceiveSetting.FloatGroupId);
            ServicePersonGroup = PersonGroups.FirstOrDefault(a => a.Id == settings.ServiceFactorSettings.FloatGroupId);

            //Reygiri
            {
                // Each block below repeats one pattern for one TxType. It finds the first
                // TransactionSetting of that type, matches its Bed and Bes account ids against
                // Accounts, copies HasPerson, turns PersonSide into its description string for the
                // side selector, and matches PersonGroupId against PersonGroups.
                ReygiriBedAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Reygiri)
                        ?.BedAccountId);
                ReygiriBesAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Reygiri)
                        ?.BesAccountId);
                // With no Reygiri entry, the ?. chain gives null, so the flag becomes null and
                // behaves as unchecked in Submit.
                HasReygiriPerson = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.Reygiri)?.HasPerson;
                // Submit later compares this description with the first Sides entry. The
                // description of PersonSides.Bed has to equal that entry for the side to be saved
                // as Bed again.
                ReygiriSide = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.Reygiri)?.PersonSide.GetDescription();
                // The group is restored even when HasPerson is false, because Submit saves
                // whatever group was chosen regardless of the flag.
                ReygiriPersonGroup = PersonGroups.FirstOrDefault(a =>
                    a.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Reygiri)
                        ?.PersonGroupId);
            }
            //BardashtFee
            {
                // Same pattern for TxTypes.FeeBardasht, filling the BardashtFee properties.
                BardashtFeeBedAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.FeeBardasht)
                        ?.BedAccountId);
                BardashtFeeBesAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.FeeBardasht)
                        ?.BesAccountId);
                HasBardashtFeePerson = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.FeeBardasht)?.HasPerson;
                BardashtFeeSide = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.FeeBardasht)?.PersonSide.GetDescription();
                BardashtFeePersonGroup = PersonGroups.FirstOrDefault(a =>
                    a.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.FeeBardasht)
                        ?.PersonGroupId);
            }
            //VarizFee
            {
                // Same pattern for TxTypes.FeeVariz, filling the VarizFee properties.
                VarizFeeBedAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.FeeVariz)
                        ?.BedAccountId);
                VarizFeeBesAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.FeeVariz)
                        ?.BesAccountId);
                HasVarizFeePerson = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.FeeVariz)?.HasPerson;
                VarizFeeSide = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.FeeVariz)?.PersonSide.GetDescription();
                VarizFeePersonGroup = PersonGroups.FirstOrDefault(a =>
                    a.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.FeeVariz)
                        ?.PersonGroupId);
            }

            //Bardasht
            {
                // Same pattern for TxTypes.Bardasht.
                BardashtBedAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Bardasht)
                        ?.BedAccountId);
                BardashtBesAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Bardasht)
                        ?.BesAccountId);
                HasBardashtPerson = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.Bardasht)?.HasPerson;
                BardashtSide = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.Bardasht)?.PersonSide.GetDescription();
                BardashtPersonGroup = PersonGroups.FirstOrDefault(a =>
                    a.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Bardasht)
                        ?.PersonGroupId);
            }
            //ReyBardasht
            {
                // Same pattern for TxTypes.ReyBardasht. The properties are spelled ReyBardasht,
                // the flag HasReyBaradshtPerson and the backing fields reyBaradsht.
                ReyBardashtBedAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.ReyBardasht)
                        ?.BedAccountId);
                ReyBardashtBesAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.ReyBardasht)
                        ?.BesAccountId);
                HasReyBaradshtPerson = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.ReyBardasht)?.HasPerson;
                ReyBardashtSide = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.ReyBardasht)?.PersonSide.GetDescription();
                ReyBardashtPersonGroup = PersonGroups.FirstOrDefault(a =>
                    a.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.ReyBardasht)
                        ?.PersonGroupId);
            }
            //BardashtBargasthFee
            {
                // Same pattern for TxTypes.FeeBardashtBargasht, filling the BardashtBargashtFee
                // properties.
                BardashtBargashtFeeBedAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id ==
                    settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.FeeBardashtBargasht)
                        ?.BedAccountId);
                BardashtBargashtFeeBesAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id ==
                    settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.FeeBardashtBargasht)
                        ?.BesAccountId);
                HasBardashtBargashtFeePerson = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.FeeBardashtBargasht)?.HasPerson;
                BardashtBargashtFeeSide = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.FeeBardashtBargasht)?.PersonSide.GetDescription();
                BardashtBargashtFeePersonGroup = PersonGroups.FirstOrDefault(a =>
                    a.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.FeeBardashtBargasht)
                        ?.PersonGroupId);
            }
            //Sell Fee
            {
                // The sell fee properties pair with TxTypes.FeeForoosh, the same type Submit
                // writes for them.
                SellFeeBedAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.FeeForoosh)
                        ?.BedAccountId);
                SellFeeBesAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.FeeForoosh)
                        ?.BesAccountId);
                HasSellFeePerson = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.FeeForoosh)?.HasPerson;
                SellFeeSide = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.FeeForoosh)?.PersonSide.GetDescription();
                SellFeePersonGroup = PersonGroups.FirstOrDefault(a =>
                    a.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.FeeForoosh)
                        ?.PersonGroupId);
            }
            //Receive
            {
                // The Receive transaction restores into RecPersonGroup, matching what Submit saves
                // for TxTypes.Receive.
                ReceiveBedAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Receive)
                        ?.BedAccountId);
                ReceiveBesAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Receive)
                        ?.BesAccountId);
                HasReceivePerson = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.Receive)?.HasPerson;
                ReceiveSide = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.Receive)?.PersonSide.GetDescription();
                RecPersonGroup = PersonGroups.FirstOrDefault(a =>
                    a.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Receive)
                        ?.PersonGroupId);
            }
            //Pay
            {
                // Same pattern for TxTypes.Pay.
                PayBedAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Pay)
                        ?.BedAccountId);
                PayBesAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Pay)
                        ?.BesAccountId);
                HasPayPerson = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.Pay)?.HasPerson;
                PaySide = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.Pay)?.PersonSide.GetDescription();
                PayPersonGroup = PersonGroups.FirstOrDefault(a =>
                    a.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Pay)
                        ?.PersonGroupId);
            }
            //Referral
            {
                // Same pattern for TxTypes.Referral. Its flag property HasReferralPerson is backed
                // by the field hasRefferalPerson.
                ReferralBedAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Referral)
                        ?.BedAccountId);
                ReferralBesAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Referral)
                        ?.BesAccountId);
                HasReferralPerson = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.Referral)?.HasPerson;
                ReferralSide = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.Referral)?.PersonSide.GetDescription();
                ReferralPersonGroup = PersonGroups.FirstOrDefault(a =>
                    a.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Referral)
                        ?.PersonGroupId);
            }
            //Hedging
            {
                // Last of the eleven blocks. Each one looks up its entry by TxType, so the order
                // in which the settings are stored does not affect what is restored.
                HedgingBedAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Hedging)
                        ?.BedAccountId);
                HedgingBesAccount = Accounts.FirstOrDefault(a =>
                    a.Account.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Hedging)
                        ?.BesAccountId);
                HasHedgingPerson = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.Hedging)?.HasPerson;
                HedgingSide = settings.TransactionSettings
                    .FirstOrDefault(a => a.TxType == TxTypes.Hedging)?.PersonSide.GetDescription();
                HedgingPersonGroup = PersonGroups.FirstOrDefault(a =>
                    a.Id == settings.TransactionSettings.FirstOrDefault(x => x.TxType == TxTypes.Hedging)
                        ?.PersonGroupId);
            }
        }
    }
}
