/*
 * Backs a Prism dialog that edits one person and the single payroll record attached to that
 * person. OnDialogOpened takes the person from the dialog parameters and fills the role,
 * workplace, workshop and cost-center lists from the services. InitValues then copies the person
 * and its first payroll record into the bindable properties. SubmitCommand runs Submit, which
 * checks the required fields, writes the edited values back onto the same person object, replaces
 * its payroll records with one new record, saves through the salary service and closes the dialog
 * with Yes. The lookup lists must be filled before InitValues runs, because each selection is
 * matched against them by id or value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Salary.Data.Models;
using Velviria.Modules.Salary.Data.Models.Dtos;
using Velviria.Modules.Salary.Data.Service.Contracts;
using PersianDateTime;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Salary.Main.ViewModels
{
    /// <summary>
    /// Every form field is a bindable property, so the view's inputs stay in sync. The person
    /// entity itself is read only on open and written only on submit.
    /// </summary>
    internal class EditPersonelDViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// The entity received on open. Submit changes this same instance, sends it, then replaces
        /// the field with the object UpdatePerson returns.
        /// </summary>
        private FloatPersons person;
        private string name;
        private string nationalCode;
        private string email;
        private string accountNumber;
        private string cardNumber;
        private string postalCode;
        private string birthDate;
        private string address;
        private string mobile;
        private string phone;
        private string fatherName;
        private string shenasnameh;
        private string birthPlace;
        private string educationDesc;
        private string insuranceNumber;
        private int insuranceMonths;
        private int childCount;
        private WorkshopDto workshop;
        private EnumModel<Educations> education;
        private EnumModel<Marriages> marriage;
        private EnumModel<Nationalities> nationality;
        private EnumModel<EmploymentTypes> employmentType;
        private EnumModel<SalStatuses> salStatus;
        private EnumModel<InsuranceTypes> insuranceType;
        private RoleDto salRole;
        private string workplace;
        private string uploadImageSubject;
        private readonly ISalaryService salService;
        private readonly IDialogService dialogService;
        private readonly ISharedAccountService accountService;
        /// <summary>
        /// The selected cost center. Its FloatItem and FloatGroup together identify the choice, so
        /// Submit saves both ids and InitValues matches on both.
        /// </summary>
        private FloatItemGroupDto costCenter;

        public EnumModel<Educations> Education
        {
            get => education;
            set => SetProperty(ref education, value);
        }

        public EnumModel<Marriages> Marriage
        {
            get => marriage;
            set => SetProperty(ref marriage, value);
        }

        public EnumModel<Nationalities> Nationality
        {
            get => nationality;
            set => SetProperty(ref nationality, value);
        }

        public EnumModel<EmploymentTypes> EmploymentType
        {
            get => employmentType;
            set => SetProperty(ref employmentType, value);
        }

        public EnumModel<SalStatuses> SalStatus
        {
            get => salStatus;
            set => SetProperty(ref salStatus, value);
        }

        public EnumModel<InsuranceTypes> InsuranceType
        {
            get => insuranceType;
            set => SetProperty(ref insuranceType, value);
        }

        /// <summary>
        /// Option lists for the enum pickers. A saved enum value is matched against these by Value,
        /// and a value with no entry here shows as no selection.
        /// </summary>
        public List<EnumModel<Educations>> Educations { get; set; } = EnumModel<Educations>.Items;
        public List<EnumModel<InsuranceTypes>> InsuranceTypes { get; set; } = EnumModel<InsuranceTypes>.Items;
        public List<EnumModel<SalStatuses>> SalStatuses { get; set; } = EnumModel<SalStatuses>.Items;
        public List<EnumModel<RoleRastes>> RoleRastes { get; set; } = EnumModel<RoleRastes>.Items;
        public List<EnumModel<Marriages>> Marriages { get; set; } = EnumModel<Marriages>.Items;
        public List<EnumModel<EmploymentTypes>> EmploymentTypes { get; set; } = EnumModel<EmploymentTypes>.Items;
        public List<EnumModel<Nationalities>> Nationalities { get; set; } = EnumModel<Nationalities>.Items;
        /// <summary>
        /// Filled asynchronously in OnDialogOpened. InitValues picks the current selections out of
        /// these collections.
        /// </summary>
        public ObservableCollection<RoleDto> SalRoles { get; set; } = new();
        public ObservableCollection<SalWorkPlaces> Workplaces { get; set; } = new();
        public ObservableCollection<WorkshopDto> Workshops { get; set; } = new();
        public ObservableCollection<FloatItemGroupDto> CostCenters { get; set; } = new();

        public FloatItemGroupDto CostCenter
        {
            get => costCenter;
            set => SetProperty(ref costCenter, value);
        }

        public WorkshopDto Workshop
        {
            get => workshop;
            set => SetProperty(ref workshop, value);
        }

        public string Mobile
        {
            get => mobile;
            set => SetProperty(ref mobile, value);
        }

        public string Phone
        {
            get => phone;
            set => SetProperty(ref phone, value);
        }

        public int InsuranceMonths
        {
            get => insuranceMonths;
            set => SetProperty(ref insuranceMonths, value);
        }

        public int ChildCount
        {
            get => childCount;
            set => SetProperty(ref childCount, value);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string NationalCode
        {
            get => nationalCode;
            set => SetProperty(ref nationalCode, value);
        }

        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        public string AccountNumber
        {
            get => accountNumber;
            set => SetProperty(ref accountNumber, value);
        }

        public string CardNumber
        {
            get => cardNumber;
            set => SetProperty(ref cardNumber, value);
        }

        public string PostalCode
        {
            get => postalCode;
            set => SetProperty(ref postalCode, value);
        }

        public string BirthDate
        {
            get => birthDate;
            set => SetProperty(ref birthDate, value);
        }

        public string Address
        {
            get => address;
            set => SetProperty(ref address, value);
        }

        public string FatherName
        {
            get => fatherName;
            set => SetProperty(ref fatherName, value);
        }

        public string Shenasnameh
        {
            get => shenasnameh;
            set => SetProperty(ref shenasnameh, value);
        }

        public string BirthPlace
        {
            get => birthPlace;
            set => SetProperty(ref birthPlace, value);
        }

        public string EducationDesc
        {
            get => educationDesc;
            set => SetProperty(ref educationDesc, value);
        }

        public string InsuranceNumber
        {
            get => insuranceNumber;
            set => SetProperty(ref insuranceNumber, value);
        }

        public RoleDto SalRole
        {
            get => salRole;
            set => SetProperty(ref salRole, value);
        }

        /// <summary>
        /// Free text rather than a selected item. Submit looks this name up in Workplaces and
        /// inserts a new workplace when no name matches, so typing a new name creates it.
        /// </summary>
        public string WorkPlace
        {
            get => workplace;
            set => SetProperty(ref workplace, value);
        }

        public string UploadImageSubject
        {
            get => uploadImageSubject;
            set => SetProperty(ref uploadImageSubject, value);
        }

        public DelegateCommand SubmitCommand { get; set; }

        /// <summary>
        /// The command has no can-execute check, so all validation happens inside Submit.
        /// </summary>
        public EditPersonelDViewModel(ISalaryService salService, IDialogService dialogService,
            ISharedAccountService accountService)
        {
            this.salService = salService;
            this.dialogService = dialogService;
            this.accountService = accountService;
            SubmitCommand = new DelegateCommand(Submit);
        }

        /// <summary>
        /// All checks run before the person is touched, so a rejected submit leaves the entity
        /// unchanged. Name, role, workshop and workplace are required, and every other field may be
        /// empty. The method uses person, which OnDialogOpened must have set first.
        /// </summary>
        private async void Submit()
        {
            if (string.IsNullOrEmpty(Name))
            {
                dialogService.ShowMessageDialog("هشدار", "نام پرسنل نمی تواند خالی باشد");
                return;
            }

            if (SalRole == null)
            {
                dialogService.ShowMessageDialog("هشدار", "سمت پرسنل نمی تواند خالی باشد");
                return;
            }

            if (Workshop == null)
            {
                dialogService.ShowMessageDialog("هشدار", "کارگاه نمی تواند خالی باشد");
                return;
            }

            if (string.IsNullOrEmpty(WorkPlace))
            {
                dialogService.ShowMessageDialog("هشدار", "محل خدمت نمی تواند خالی باشد");
                return;
            }

            // An empty birth date is saved as null; an unparseable one shows a warning and stops
            // the save.
            DateTime? birthday = null;
            try
            {
                // The text is read as a Persian calendar date and converted to a DateTime. If
                // parsing throws, birthday stays null and the catch decides whether the text was
                // blank or invalid.
                birthday = PersianDateTime.Parse(BirthDate).ToDateTime();
            }
            catch
            {
                if (!string.IsNullOrWhiteSpace(BirthDate))
                {
                    dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ تولد صحیح نمی باشد");
                    return;
                }
            }

            // Only identity, contact and photo fields live on the person itself. All remaining
            // fields go on the payroll record built below.
            person.FloatItem.Name = Name;
            person.NationalCode = NationalCode;
            person.Email = Email;
            person.AccountNumber = AccountNumber;
            person.CardNumber = CardNumber;
            person.PostalCode = PostalCode;
            person.BirthDate = birthday;
            person.Address = Address;
            person.Mobile = Mobile;
            person.Phone = Phone;
            person.PhotoUrl = UploadImageSubject;

            // A workplace name not yet in Workplaces is inserted through the service, and the
            // returned entity is added to the list. This lets the First lookups below find it.
            if (!string.IsNullOrEmpty(WorkPlace) && !Workplaces.Any(x => x.Name == WorkPlace))
            {
                var workPlace = await salService.InsertWorkPlace(new SalWorkPlaces {Name = WorkPlace});
                Workplaces.Add(workPlace);
            }

            if (!string.IsNullOrEmpty(WorkPlace) && !Workplaces.Any(x => x.Name == WorkPlace))
            {
                var workPlace = await salService.InsertWorkPlace(new SalWorkPlaces {Name = WorkPlace});
                Workplaces.Add(workPlace);
            }

            // The record is built fresh rather than edited in place. Each enum selection is
            // reduced to its nullable Value, and each lookup supplies both the navigation object
            // and its id. WorkPlace is non-empty after validation and is present in Workplaces
            // after the insert above, so First finds it. With CostCenter null, all four
            // cost-center properties become null.
            var personel = new SalPersonels
            {
                BirthPlace = BirthPlace,
                ChildsCount = ChildCount,
                Education = Education?.Value,
                EducationDesc = EducationDesc,
                EmploymentType = EmploymentType?.Value,
                FatherName = FatherName,
                InitialInsuranceMonths = InsuranceMonths,
                InsuranceNumber = InsuranceNumber,
                InsuranceType = InsuranceType?.Value,
                Marriage = Marriage?.Value,
                Nationality = Nationality?.Value,
                SalRoleId = SalRole.Role.Id,
                SalRole = SalRole.Role,
                SalStatus = SalStatus?.Value,
                Shenasnameh = Shenasnameh,
                WorkPlaceId = Workplaces.First(a => a.Name == WorkPlace).Id,
                WorkPlace = Workplaces.First(a => a.Name == WorkPlace),
                Workshop = Workshop.Workshop,
                WorkshopId = Workshop.Workshop.Id,
                CostCenter = CostCenter?.FloatItem,
                CostCenterId = CostCenter?.FloatItem?.Id,
                CostCenterGroup = CostCenter?.FloatGroup,
                CostCenterGroupId = CostCenter?.FloatGroup?.Id
            };

            // The person ends up with exactly one payroll record: an existing list is emptied, a
            // missing list is created, and then the new record is added.
            if (person.Personels == null)
            {
                person.Personels = new List<SalPersonels>();
            }
            else
            {
                person.Personels.Clear();
            }

            person.Personels.Add(personel);
            // The object returned by the service replaces the field, so later reads see the saved
            // state.
            person = await salService.UpdatePerson(person);
            dialogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد");
            // Only a successful save raises RequestClose from this class, and it reports
            // ButtonResult.Yes to the caller.
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes));
        }

        public string Title => @"ویرایش اطلاعات پرسنل";
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// The dialog may close at any time; there is no check for unsaved edits.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Expects a FloatPersons under the key "person". Each list load is awaited in turn, and
        /// InitValues runs only after all four, because it matches saved ids against these lists.
        /// The account service's Result is filtered to items whose FloatType is Normal, so a saved
        /// cost center of another type shows as empty.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            person = parameters.GetValue<FloatPersons>("person");
            Workplaces.AddRange(await salService.GetWorkPlaces());
            SalRoles.AddRange(await salService.GetRoles());
            Workshops.AddRange(await salService.GetWorkshops());
            CostCenters.AddRange((await accountService.GetFloatItemGroupDtos()).Result
                .Where(a => a.FloatItem.FloatType == FloatTypes.Normal));
            InitValues(person);
        }

        /// <summary>
        /// Only the first payroll record is shown. When the person has none, personel is null:
        /// every payroll-backed field then becomes null or zero, while the person's own fields
        /// still load.
        /// </summary>
        private void InitValues(FloatPersons person)
        {
            var personel = person.Personels.FirstOrDefault();

            Name = person.FloatItem.Name;
            NationalCode = person.NationalCode;
            Email = person.Email;
            AccountNumber = person.AccountNumber;
            CardNumber = person.CardNumber;
            Mobile = person.Mobile;
            Phone = person.Phone;
            PostalCode = person.PostalCode;
            FatherName = personel?.FatherName;
            Shenasnameh = personel?.Shenasnameh;
            BirthPlace = personel?.BirthPlace;
            Address = person.Address;
            ChildCount = personel?.ChildsCount ?? 0;
            // A missing birth date shows as an empty string, and Submit saves an empty string back
            // as null.
            BirthDate = person.BirthDate?.ToShortDateString() ?? string.Empty;
            // The test personel?.Marriage.HasValue != true is true both for a missing record
            // (null) and for a record with no value (false); only otherwise is the list searched.
            // The same pattern is used for education, nationality, employment type, status and
            // insurance type.
            Marriage = personel?.Marriage.HasValue != true
                ? null
                : Marriages.FirstOrDefault(a => a.Value == personel.Marriage);
            Education = personel?.Education.HasValue != true
                ? null
                : Educations.FirstOrDefault(a => a.Value == personel.Education);
            Nationality = personel?.Nationality.HasValue != true
                ? null
                : Nationalities.FirstOrDefault(a => a.Value == personel.Nationality);
            EducationDesc = personel?.EducationDesc;
            // A payroll record whose role is not in SalRoles shows an empty role.
            SalRole = personel == null ? null : SalRoles.FirstOrDefault(a => a.Role.Id == personel.SalRoleId);
            InsuranceMonths = personel?.InitialInsuranceMonths ?? 0;
            // The workplace is looked up by WorkPlaceId in the loaded list and shown by its name.
            // The test is on the navigation property, so a record whose WorkPlace object is null
            // shows an empty workplace even if it has an id.
            WorkPlace = personel?.WorkPlace == null
                ? null
                : Workplaces.FirstOrDefault(a => a.Id == personel.WorkPlaceId)?.Name;
            EmploymentType = personel?.EmploymentType.HasValue != true
                ? null
                : EmploymentTypes.FirstOrDefault(a => a.Value == personel.EmploymentType);
            InsuranceNumber = personel?.InsuranceNumber;
            SalStatus = personel?.SalStatus.HasValue != true
                ? null
                : SalStatuses.FirstOrDefault(a => a.Value == personel.SalStatus);
            InsuranceType = personel?.InsuranceType.HasValue != true
                ? null
                : InsuranceTypes.FirstOrDefault(a => a.Value == personel.InsuranceType);
            UploadImageSubject = person.PhotoUrl;
            // Matched by WorkshopId against Workshops. If there is no match, Workshop stays null
            // and Submit will reject the form until a workshop is chosen.
            Workshop = personel == null ? null : Workshops.FirstOrDefault(a => a.Workshop.Id == personel.WorkshopId);
            // The property pattern requires a record with a non-null CostCenterId, and an entry is
            // chosen only when both the item id and the group id match. For example, CostCenterId
            // 5 with CostCenterGroupId 2 selects the entry whose FloatItem.Id is 5 and
            // FloatGroup.Id is 2.
            CostCenter = personel is {CostCenterId: { }}
                ? CostCenters.FirstOrDefault(a =>
                    a.FloatItem.Id == personel.CostCenterId && a.FloatGroup.Id == personel.CostCenterGroupId)
                : null;
        }
    }
}
