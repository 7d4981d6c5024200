using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Models;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Accountant.Main.ViewModels;

/// <summary>
/// Creates or edits a person in one or more person groups. The callers may pass "groups",
/// "persons" (for the duplicate-name warning) and "proviences"; what is not passed is loaded here.
/// Closes with Yes and the saved person under "person".
/// </summary>
internal class AddPersonDViewModel : ViewModelBase, IDialogAware
{
    private readonly IAccountRepository accountRepository;
    private readonly ISharedUserService userService;
    private IEnumerable<PersonDto> persons = [];
    private FloatPersons editedPerson;
    private string subject;
    private string status;
    private int uId;
    private string name;
    private PersonTypes personType;
    private string nationalCode;
    private string nationalId;
    private string ecoCode;
    private string registrationCode;
    private string mobile;
    private string phone;
    private string email;
    private string postalCode;
    private string address;
    private decimal? creditLimit;
    private MainProviences provience;
    private MainCities city;

    public string Subject { get => subject; set => SetProperty(ref subject, value); }
    public string Status { get => status; set => SetProperty(ref status, value); }
    public bool IsEdited { get; set; }
    public int UId { get => uId; set => SetProperty(ref uId, value); }

    public string Name
    {
        get => name;
        set
        {
            SetProperty(ref name, value);
            // A warning only; the edited person is not checked against its own name.
            if (!IsEdited && persons.Any(a => a.Name == value))
            {
                Status = "یک شخص با این نام از قبل موجود است";
                return;
            }
            Status = null;
        }
    }

    public PersonTypes PersonType
    {
        get => personType;
        set
        {
            SetProperty(ref personType, value);
            RaisePropertyChanged(nameof(IsHaghighi));
            RaisePropertyChanged(nameof(IsHoghughi));
        }
    }

    public bool IsHaghighi { get => PersonType == PersonTypes.Person; set { if (value) PersonType = PersonTypes.Person; } }
    public bool IsHoghughi { get => PersonType == PersonTypes.Legal; set { if (value) PersonType = PersonTypes.Legal; } }
    public string NationalCode { get => nationalCode; set => SetProperty(ref nationalCode, value); }
    public string NationalId { get => nationalId; set => SetProperty(ref nationalId, value); }
    public string EcoCode { get => ecoCode; set => SetProperty(ref ecoCode, value); }
    public string RegistrationCode { get => registrationCode; set => SetProperty(ref registrationCode, value); }
    public string Mobile { get => mobile; set => SetProperty(ref mobile, value); }
    public string Phone { get => phone; set => SetProperty(ref phone, value); }
    public string Email { get => email; set => SetProperty(ref email, value); }
    public string PostalCode { get => postalCode; set => SetProperty(ref postalCode, value); }
    public string Address { get => address; set => SetProperty(ref address, value); }
    public decimal? CreditLimit { get => creditLimit; set => SetProperty(ref creditLimit, value); }

    public MainProviences Provience
    {
        get => provience;
        set
        {
            SetProperty(ref provience, value);
            Cities.Clear();
            City = null;
            if (value?.Cities != null)
                Cities.AddRange(value.Cities.OrderBy(a => a.Name));
        }
    }

    public MainCities City { get => city; set => SetProperty(ref city, value); }
    public ObservableCollection<MainProviences> Proviences { get; set; } = new();
    public ObservableCollection<MainCities> Cities { get; set; } = new();
    public ObservableCollection<FloatGroups> Groups { get; set; } = new();
    public ObservableCollection<object> SelectedGroups { get; set; } = new();
    public DelegateCommand SubmitCommand { get; set; }

    public AddPersonDViewModel(IAccountRepository accountRepository, ISharedUserService userService)
    {
        this.accountRepository = accountRepository;
        this.userService = userService;
        SubmitCommand = new DelegateCommand(Submit);
    }

    private async void Submit()
    {
        var selecteds = SelectedGroups.Cast<FloatGroups>().ToList();
        Status = null;
        if (string.IsNullOrWhiteSpace(Name))
        {
            Status = "نام شخص نمی تواند خالی باشد";
            return;
        }
        if (!selecteds.Any())
        {
            Status = "شخص باید حداقل متعلق به یک گروه باشد";
            return;
        }
        // A fresh object is handed over, so the caller's person (which its context may track) is
        // left as it was; the fields this dialog does not show keep their values.
        var person = new FloatPersons
        {
            Id = editedPerson?.Id ?? 0,
            FloatItemId = editedPerson?.FloatItemId ?? 0,
            UId = UId,
            PersonType = PersonType,
            NationalCode = NationalCode,
            NationalId = NationalId,
            EcoCode = EcoCode,
            RegistrationCode = RegistrationCode,
            Mobile = Mobile,
            Phone = Phone,
            Email = Email,
            PostalCode = PostalCode,
            Address = Address,
            CreditLimit = CreditLimit,
            ProvienceId = Provience?.Id,
            CityId = City?.Id,
            BirthDate = editedPerson?.BirthDate,
            Gender = editedPerson?.Gender ?? default,
            CompanyName = editedPerson?.CompanyName,
            RelationId = editedPerson?.RelationId,
            PhotoUrl = editedPerson?.PhotoUrl,
            CardNumber = editedPerson?.CardNumber,
            AccountNumber = editedPerson?.AccountNumber,
            ShobeCode = editedPerson?.ShobeCode,
            FloatItem = new FloatItems
            {
                Name = Name.Trim(),
                FloatType = FloatTypes.Person,
                ItemGroups = selecteds.Select(a => new FloatItemGroups { FloatGroupId = a.Id }).ToList()
            }
        };
        var saved = IsEdited ? await accountRepository.EditPerson(person) : await accountRepository.InsertPerson(person);
        RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, new DialogParameters { { "person", saved } }));
    }

    public override bool IsRepeat => true;

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        // Edit mode is set before Name, so the duplicate warning never fires for the person itself.
        IsEdited = parameters.GetValue<bool>("isEdited");
        // Other modules pass their own person rows; only this module's rows feed the name check.
        persons = parameters.GetValue<object>("persons") as IEnumerable<PersonDto> ?? [];
        Groups.AddRange(parameters.GetValue<IEnumerable<FloatGroups>>("groups") ?? await accountRepository.GetFloatGroupsAsync(FloatTypes.Person));
        Proviences.AddRange(parameters.GetValue<IEnumerable<MainProviences>>("proviences") ?? await userService.GetAllProviences());
        if (IsEdited)
        {
            Subject = "ویرایش شخص";
            editedPerson = parameters.GetValue<FloatPersons>("person");
            UId = editedPerson.UId;
            Name = editedPerson.FloatItem?.Name;
            PersonType = editedPerson.PersonType;
            NationalCode = editedPerson.NationalCode;
            NationalId = editedPerson.NationalId;
            EcoCode = editedPerson.EcoCode;
            RegistrationCode = editedPerson.RegistrationCode;
            Mobile = editedPerson.Mobile;
            Phone = editedPerson.Phone;
            Email = editedPerson.Email;
            PostalCode = editedPerson.PostalCode;
            Address = editedPerson.Address;
            CreditLimit = editedPerson.CreditLimit;
            Provience = Proviences.FirstOrDefault(a => a.Id == editedPerson.ProvienceId);
            City = Cities.FirstOrDefault(a => a.Id == editedPerson.CityId);
            var groupIds = editedPerson.FloatItem?.ItemGroups?.Select(a => a.FloatGroupId).ToList() ?? [];
            SelectedGroups.AddRange(Groups.Where(a => groupIds.Contains(a.Id)));
            return;
        }
        Subject = "ثبت شخص جدید";
        UId = (accountRepository.GetLatestPersonUId() + 1) ?? 1;
    }

    public event Action<IDialogResult> RequestClose;
}
