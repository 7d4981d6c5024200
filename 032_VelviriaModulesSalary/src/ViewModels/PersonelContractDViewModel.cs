/*
 * Backs a Prism dialog that lists, creates and edits salary contracts for one person.
 * OnDialogOpened reads the "person" parameter, takes that person's first personnel record, and
 * loads rulings, shifts and the record's existing contracts into bound collections. Choosing a
 * ruling copies its salary definition into the form fields through the view model's own
 * PropertyChanged handler, and EditContractCommand fills the same fields from a chosen contract
 * and switches to edit mode. SubmitCommand parses the Persian date strings, rejects overlapping
 * dates and missing required values, then either updates the edited contract through the service
 * or inserts a new one, and finally clears the form.
 */
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Salary.Data.Models;
using Velviria.Modules.Salary.Data.Service.Contracts;
using Velviria.Modules.Salary.Models.Dtos;
using Velviria.Modules.Salary.Views;
using PersianDateTime;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Velviria.Modules.Salary.ViewModels
{
    /// <summary>
    /// The bindable fields below are one shared form. The ruling handler, the edit command, Submit
    /// and ClearValues all write them, so whichever ran last decides what Submit saves.
    /// </summary>
    internal class PersonelContractDViewModel : BindableBase, IDialogAware
    {
        private readonly IDialogService dialogService;
        private readonly ISalaryService salaryService;
        /// <summary>
        /// Dialog parameter from OnDialogOpened; only its first personnel record is used
        /// afterwards.
        /// </summary>
        FloatPersons person;

        /// <summary>
        /// Runs Submit, which either creates a contract or saves the one chosen for editing,
        /// depending on IsEdit.
        /// </summary>
        public DelegateCommand SubmitCommand { get; set; }
        /// <summary>
        /// Receives the row chosen in the contract list and loads it into the form.
        /// </summary>
        public DelegateCommand<ContractDto> EditContractCommand { get; set; }
        public string Title => "مدیریت قراردادها";
        public event Action<IDialogResult> RequestClose;
        /// <summary>
        /// Selects the update branch in Submit; the PropertyChanged handler also switches
        /// SubmitSubject between its two captions when this changes.
        /// </summary>
        private bool isEdit;

        public bool IsEdit
        {
            get { return isEdit; }
            set { SetProperty(ref isEdit, value); }
        }
        /// <summary>
        /// Shown as a short date string and parsed back with PersianDateTime.Parse on submit; the
        /// default is the From bound of ConstValues.SaleMali, or the default DateTime if that is
        /// null.
        /// </summary>
        private string fromDate = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
        public string FromDate
        {
            get { return fromDate; }
            set { SetProperty(ref fromDate, value); }
        }

        /// <summary>
        /// Same as fromDate but defaults to the Until bound of ConstValues.SaleMali.
        /// </summary>
        private string untilDate = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();

        public string UntilDate
        {
            get { return untilDate; }
            set { SetProperty(ref untilDate, value); }
        }
        private string personName;

        public string PersonName
        {
            get { return personName; }
            set { SetProperty(ref personName, value); }
        }
        private string submitSubject = "تعریف قرارداد جدید";

        public string SubmitSubject
        {
            get { return submitSubject; }
            set { SetProperty(ref submitSubject, value); }
        }

        /// <summary>
        /// Filled once in OnDialogOpened; InitValuesBasedOnContract looks up the contract's ruling
        /// here by Id.
        /// </summary>
        public ObservableCollection<SalRulings> Rulings { get; set; } = new();

        /// <summary>
        /// Rows shown in the dialog, numbered from 1 through the Row property; Submit checks date
        /// overlap against these entries.
        /// </summary>
        public ObservableCollection<ContractDto> Contracts { get; set; } = new();
        /// <summary>
        /// Filled once in OnDialogOpened; InitValuesBasedOnContract matches the contract's ShiftId
        /// against each entry's Shift.Id.
        /// </summary>
        public ObservableCollection<ShiftDto> Shifts { get; set; } = new();

        /// <summary>
        /// First personnel record of the dialog's person; new contracts get its Id as PersonelId.
        /// </summary>
        private SalPersonels personel;
        private SalRulings ruling;
        private decimal maxDailyInsurance;
        private decimal housing;
        private decimal childRight;
        private decimal attraction;
        private decimal sanavat;
        private decimal employerInsurance;
        private decimal bon;
        private decimal transportation;
        private decimal grocery;
        private decimal dailyPerf;
        private decimal maxInsuranceSalary;
        private decimal normalMissionAmount;
        private decimal takmiliInsurance;
        private decimal otherAdvantages;
        private decimal sarparastiRight;
        private decimal constHourlySalary;
        private decimal constDailySalary;
        private decimal baseMonthlySalary;
        private EnumModel<PaymentMethods> paymentMethod;
        private int monthlyVacationDays;
        private int monthlyVacationHours;
        private int monthlyHours;
        private string ruznameSubmitDate;
        /// <summary>
        /// Entity being edited, taken directly from the chosen ContractDto, so Submit changes that
        /// object itself before sending it to UpdateContract.
        /// </summary>
        SalContracts editedContract;
        bool hasInsurance;
        private ShiftDto shift;
        private ContractDto contract;

        public ContractDto Contract
        {
            get { return contract; }
            set { SetProperty(ref contract, value); }
        }

        public ShiftDto Shift
        {
            get { return shift; }
            set { SetProperty(ref shift, value); }
        }
        public decimal ConstDailySalary
        {
            get { return constDailySalary; }
            set { SetProperty(ref constDailySalary, value); }
        }
        public decimal BaseMonthlySalary
        {
            get { return baseMonthlySalary; }
            set { SetProperty(ref baseMonthlySalary, value); }
        }
        public decimal ConstHourlySalary
        {
            get { return constHourlySalary; }
            set { SetProperty(ref constHourlySalary, value); }
        }
        public decimal SarparastiRight
        {
            get { return sarparastiRight; }
            set { SetProperty(ref sarparastiRight, value); }
        }
        public decimal OtherAdvantages
        {
            get { return otherAdvantages; }
            set { SetProperty(ref otherAdvantages, value); }
        }
        public bool HasInsurance
        {
            get { return hasInsurance; }
            set { SetProperty(ref hasInsurance, value); }
        }
        public decimal TakmiliInsurance
        {
            get { return takmiliInsurance; }
            set { SetProperty(ref takmiliInsurance, value); }
        }
        public decimal MaxDailyInsurance
        {
            get { return maxDailyInsurance; }
            set { SetProperty(ref maxDailyInsurance, value); }
        }
        public decimal Housing
        {
            get { return housing; }
            set { SetProperty(ref housing, value); }
        }
        public decimal ChildRight
        {
            get { return childRight; }
            set { SetProperty(ref childRight, value); }
        }
        public decimal Attraction
        {
            get { return attraction; }
            set { SetProperty(ref attraction, value); }
        }
        public decimal Sanavat
        {
            get { return sanavat; }
            set { SetProperty(ref sanavat, value); }
        }
        public decimal EmployerInsurance
        {
            get { return employerInsurance; }
            set { SetProperty(ref employerInsurance, value); }
        }
        public decimal Bon
        {
            get { return bon; }
            set { SetProperty(ref bon, value); }
        }
        public decimal Transportation
        {
            get { return transportation; }
            set { SetProperty(ref transportation, value); }
        }
        public decimal Grocery
        {
            get { return grocery; }
            set { SetProperty(ref grocery, value); }
        }
        public decimal DailyPerf
        {
            get { return dailyPerf; }
            set { SetProperty(ref dailyPerf, value); }
        }
        public decimal MaxInsuranceSalary
        {
            get { return maxInsuranceSalary; }
            set { SetProperty(ref maxInsuranceSalary, value); }
        }
        public decimal NormalMissionAmount
        {
            get { return normalMissionAmount; }
            set { SetProperty(ref normalMissionAmount, value); }
        }
        /// <summary>
        /// Options for the payment method picker; lookups by Value use First, which throws
        /// InvalidOperationException when no option matches.
        /// </summary>
        public List<EnumModel<PaymentMethods>> PaymentMethods { get; set; } = EnumModel<PaymentMethods>.Items;
        public EnumModel<PaymentMethods> PaymentMethod
        {
            get { return paymentMethod; }
            set { SetProperty(ref paymentMethod, value); }
        }
        /// <summary>
        /// Held as a Shamsi date string; ValidateForm only checks that it is not null, and Submit
        /// parses it together with the contract dates.
        /// </summary>
        public string RuznameSubmitDate
        {
            get { return ruznameSubmitDate; }
            set { SetProperty(ref ruznameSubmitDate, value); }
        }
        public SalRulings Ruling
        {
            get { return ruling; }
            // Setting a non-null ruling makes the PropertyChanged handler overwrite every salary
            // field with that ruling's defaults.
            set
            {
                SetProperty(ref ruling, value);
            }
        }

        private string code;

        public string Code
        {
            get { return code; }
            set { SetProperty(ref code, value); }
        }

        /// <summary>
        /// Subscribing to its own PropertyChanged keeps the side effects of Ruling and IsEdit in
        /// one handler instead of in their setters.
        /// </summary>
        public PersonelContractDViewModel(ISalaryService salaryService, IDialogService dialogService)
        {
            this.salaryService = salaryService;
            this.dialogService = dialogService;
            SubmitCommand = new DelegateCommand(Submit);
            EditContractCommand = new DelegateCommand<ContractDto>(EditContract);
            this.PropertyChanged += PersonelContractDViewModel_PropertyChanged;
        }

        /// <summary>
        /// A null argument means no row was selected, so a warning is shown and edit mode stays as
        /// it was.
        /// </summary>
        private void EditContract(ContractDto contract)
        {
            if (contract == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ قراردادی انتخاب نشده است");
                return;
            }

            IsEdit = true;
            editedContract = contract.Contract;
            InitValuesBasedOnContract(editedContract);
        }

        /// <summary>
        /// Rulings and Shifts must already be loaded, and contract.SalDef must be set; a ruling or
        /// shift that is not found makes First throw.
        /// </summary>
        private void InitValuesBasedOnContract(SalContracts contract)
        {
            Code = contract.Code;
            FromDate = contract.FromDate.ToShortDateString();
            UntilDate = contract.UntilDate.ToShortDateString();
            // Setting Ruling first fires SetValuesFromRuling, which fills the salary fields with
            // the ruling's defaults; the assignments below then replace them with this contract's
            // own values. If this line moved lower, the ruling defaults would overwrite the
            // contract's figures.
            Ruling = Rulings.First(a => a.Id == contract.RulingId);
            Shift = Shifts.First(a => a.Shift.Id == contract.ShiftId);
            ConstDailySalary = contract.SalDef.ConstDailySalary;
            BaseMonthlySalary = contract.SalDef.BaseMonthlySalary;
            ConstHourlySalary = contract.SalDef.ConstHourlySalary;
            SarparastiRight = contract.SalDef.SarparastiRight;
            OtherAdvantages = contract.SalDef.OtherAdvantages;
            HasInsurance = contract.SalDef.HasInsurance;
            TakmiliInsurance = contract.SalDef.TakmiliInsurance;
            MaxDailyInsurance = contract.SalDef.MaxDailyInsurance;
            Housing = contract.SalDef.Housing;
            ChildRight = contract.SalDef.ChildRight;
            Attraction = contract.SalDef.Attraction;
            Sanavat = contract.SalDef.Sanavat;
            EmployerInsurance = contract.SalDef.EmployerInsurance;
            Bon = contract.SalDef.Bon;
            Transportation = contract.SalDef.Transportation;
            Grocery = contract.SalDef.Grocery;
            DailyPerf = contract.SalDef.DailyPerf;
            MaxInsuranceSalary = contract.SalDef.MaxInsuranceSalary;
            NormalMissionAmount = contract.SalDef.NormalMissionAmount;
            PaymentMethod = PaymentMethods.First(a => a.Value == contract.SalDef.PaymentMethod);
            // A null submit date becomes the default DateTime before conversion, so the field is
            // never left null here.
            RuznameSubmitDate = contract.SalDef.RuznameSubmitDate.GetValueOrDefault().ConvertMiladiToShamsi();

        }

        private void PersonelContractDViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The null check lets ClearValues reset Ruling without reading SalDef from a null
            // ruling.
            if (e.PropertyName == nameof(Ruling) && Ruling != null)
            {
                SetValuesFromRuling(Ruling);
            }
            if (e.PropertyName == nameof(IsEdit))
            {
                SubmitSubject = IsEdit ? "ویرایش قرارداد انتخاب شده" : "تعریف قرارداد جدید";
            }
        }

        /// <summary>
        /// Checks run in a fixed order and each failure shows its own warning and returns before
        /// anything is saved: selections, date parsing, overlap with other contracts, date order,
        /// then required fields.
        /// </summary>
        async void Submit()
        {
            if (Ruling == null || Shift == null)
            {
                dialogService.ShowMessageDialog("هشدار", "شیفت یا حکم پایه انتخاب نشده اند");
                return;
            }

            DateTime from, until, ruzname;
            // If any of the three strings fails to parse, the catch shows one combined warning for
            // all three dates.
            try
            {
                from = PersianDateTime.Parse(FromDate).ToDateTime();
                until = PersianDateTime.Parse(UntilDate).ToDateTime();
                ruzname = PersianDateTime.Parse(RuznameSubmitDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ شروع یا پایان قرارداد یا روزنامه مشخص نشده است");
                return;
            }

            var cons = Contracts.ToList();

            // While editing, the contract's own row is left out so its stored dates do not count
            // as an overlap with themselves; this matches rows by entity Id.
            if (IsEdit && editedContract != null)
                cons = Contracts.Where(a => a.Contract.Id != editedContract.Id).ToList();

            if (!ValidateDates(cons, from, until))
            {
                dialogService.ShowMessageDialog("هشدار", "بین این قرارداد و قراردادهای دیگر تداخل زمانی وجود دارد");
                return;
            }

            if (from > until)
            {
                dialogService.ShowMessageDialog("هشدار", "ترتیب زمانی قرارداد رعایت نشده است");
                return;
            }

            if (!ValidateForm())
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
                return;
            }

            // Edit path copies every form field onto the tracked entity, including the navigation
            // properties Shift and Ruling along with their Ids, and then stores the entity
            // returned by UpdateContract.
            if (IsEdit && editedContract != null)
            {
                editedContract.Code = Code;
                editedContract.FromDate = from;
                editedContract.UntilDate = until;
                editedContract.ShiftId = Shift.Shift.Id;
                editedContract.RulingId = Ruling.Id;
                editedContract.Shift = Shift.Shift;
                editedContract.Ruling = Ruling;
                editedContract.SalDef.Attraction = Attraction;
                editedContract.SalDef.RuznameSubmitDate = ruzname;
                editedContract.SalDef.Bon = Bon;
                editedContract.SalDef.ChildRight = ChildRight;
                editedContract.SalDef.DailyPerf = DailyPerf;
                editedContract.SalDef.EmployerInsurance = EmployerInsurance;
                editedContract.SalDef.Grocery = Grocery;
                editedContract.SalDef.Housing = Housing;
                editedContract.SalDef.MaxDailyInsurance = MaxDailyInsurance;
                editedContract.SalDef.MaxInsuranceSalary = MaxInsuranceSalary;
                editedContract.SalDef.NormalMissionAmount = NormalMissionAmount;
                // Falls back to the first payment option when none is selected.
                editedContract.SalDef.PaymentMethod = PaymentMethod?.Value ?? PaymentMethods.First().Value;
                editedContract.SalDef.Sanavat = Sanavat;
                editedContract.SalDef.Transportation = Transportation;
                editedContract.SalDef.ConstDailySalary = ConstDailySalary;
                editedContract.SalDef.ConstHourlySalary = ConstHourlySalary;
                editedContract.SalDef.BaseMonthlySalary = BaseMonthlySalary;
                editedContract.SalDef.HasInsurance = HasInsurance;
                editedContract.SalDef.OtherAdvantages = OtherAdvantages;
                editedContract.SalDef.SarparastiRight = SarparastiRight;
                editedContract.SalDef.TakmiliInsurance = TakmiliInsurance;
                editedContract = await salaryService.UpdateContract(editedContract);

                dialogService.ShowMessageDialog("پیغام", "ویرایش قرارداد با موفقیت انجام شد");
                // The edited entity is changed in place, so the collection is refreshed for the
                // list to show the new values; leaving edit mode also resets the button caption.
                Contracts.Refresh();
                IsEdit = false;
            }
            else
            {
                // PaySlipType is the one value not on the form; it is copied from the selected
                // ruling's salary definition.
                var newContract = new SalContracts
                {
                    Code = Code,
                    FromDate = from,
                    PersonelId = personel.Id,
                    ShiftId = Shift.Shift.Id,
                    RulingId = Ruling.Id,
                    Ruling = Ruling,
                    Shift = Shift.Shift,
                    SalDef = new SalDefs
                    {
                        Attraction = Attraction,
                        RuznameSubmitDate = ruzname,
                        Bon = Bon,
                        ChildRight = ChildRight,
                        DailyPerf = DailyPerf,
                        EmployerInsurance = EmployerInsurance,
                        Grocery = Grocery,
                        Housing = Housing,
                        MaxDailyInsurance = MaxDailyInsurance,
                        MaxInsuranceSalary = MaxInsuranceSalary,
                        NormalMissionAmount = NormalMissionAmount,
                        PaymentMethod = PaymentMethod?.Value ?? PaymentMethods.First().Value,
                        Sanavat = Sanavat,
                        Transportation = Transportation,
                        ConstDailySalary = ConstDailySalary,
                        ConstHourlySalary = ConstHourlySalary,
                        BaseMonthlySalary = BaseMonthlySalary,
                        HasInsurance = HasInsurance,
                        OtherAdvantages = OtherAdvantages,
                        SarparastiRight = SarparastiRight,
                        TakmiliInsurance = TakmiliInsurance,
                        PaySlipType = Ruling.SalDef.PaySlipType
                    },
                    UntilDate = until
                };
                salaryService.InsertPersonelContract(newContract);
                dialogService.ShowMessageDialog("پیغام", "قرارداد با موفقیت افزوده شد");
                // Row continues the 1-based numbering given in OnDialogOpened, so the new row is
                // numbered one past the current count.
                Contracts.Add(new ContractDto { Contract = newContract, Row = Contracts.Count + 1 });
            }

            ClearValues();
        }

        /// <summary>
        /// Resets every field, including Ruling and Shift, to null or zero. A null Ruling does not
        /// trigger SetValuesFromRuling, so the zeros remain. IsEdit is not changed here.
        /// </summary>
        private void ClearValues()
        {
            Code = null;
            FromDate = null;
            UntilDate = null;
            Ruling = null;
            Shift = null;
            ConstDailySalary = 0;
            BaseMonthlySalary = 0;
            ConstHourlySalary = 0;
            SarparastiRight = 0;
            OtherAdvantages = 0;
            HasInsurance = false;
            TakmiliInsurance = 0;
            MaxDailyInsurance = 0;
            Housing = 0;
            ChildRight = 0;
            Attraction = 0;
            Sanavat = 0;
            EmployerInsurance = 0;
            Bon = 0;
            Transportation = 0;
            Grocery = 0;
            DailyPerf = 0;
            MaxInsuranceSalary = 0;
            NormalMissionAmount = 0;
            PaymentMethod = null;
            RuznameSubmitDate = null;
        }

        /// <summary>
        /// Returns false if the new range shares any calendar day with an existing contract,
        /// comparing dates only and treating both ends as inclusive. Example with an existing range
        /// from the 1st to the 31st of a month: a new range from the 15th to the 10th of the next
        /// month fails on the first test, one ending on the 5th fails on the second, one covering
        /// the whole month fails on the third, and one that starts on the 31st also fails because
        /// of the inclusive ends.
        /// </summary>
        private bool ValidateDates(IEnumerable<ContractDto> contracts, DateTime from, DateTime until)
        {
            foreach (var c in contracts)
            {
                // The new start falls inside the existing contract.
                if (from.Date >= c.Contract.FromDate.Date && from.Date <= c.Contract.UntilDate.Date)
                    return false;
                // The new end falls inside the existing contract.
                if (until.Date >= c.Contract.FromDate.Date)
                    if (until.Date <= c.Contract.UntilDate.Date)
                        return false;
                // The new range covers the existing contract completely.
                if (from.Date <= c.Contract.FromDate.Date && until.Date >= c.Contract.UntilDate.Date)
                    return false;
            }
            // An empty list means nothing can overlap, so the result is true.
            return true;
        }

        /// <summary>
        /// Only the base monthly salary, the payment method and the submit date are required; every
        /// other amount may be zero.
        /// </summary>
        private bool ValidateForm()
        {
            return BaseMonthlySalary != 0 && PaymentMethod != null && RuznameSubmitDate != null;
        }

        public bool CanCloseDialog()
        {
            // The dialog can always be closed, even with unsaved form input.
            return true;
        }

        /// <summary>
        /// Called by the Prism dialog service when the dialog is opened.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            // The caller must pass a FloatPersons under the "person" key.
            person = parameters.GetValue<FloatPersons>("person");
            personel = person.Personels.FirstOrDefault();
            // With no personnel record a warning is shown and nothing is loaded, so the
            // collections stay empty and any later Submit or edit has no rulings or shifts to use.
            if (personel == null)
            {
                dialogService.ShowMessageDialog("هشدار", "اطلاعات پرسنلی وارد نشده است");
                return;
            }
            Rulings.AddRange(await salaryService.GetRulings());
            // Reads the display name through personel.FloatPerson.FloatItem, so those navigation
            // properties must be loaded.
            PersonName = personel.FloatPerson.FloatItem.Name;
            Shifts.AddRange(await salaryService.GetShifts());
            var contracts = await salaryService.GetPersonelContracts(personel.Id);

            // Numbers the rows from 1 by list position; for example, the third contract returned
            // gets Row 3.
            contracts.ForEach(a => a.Row = contracts.IndexOf(a) + 1);
            Contracts.AddRange(contracts);
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Copies the ruling's default salary definition into the form. Any values typed earlier
        /// are lost whenever a different ruling is picked.
        /// </summary>
        private void SetValuesFromRuling(SalRulings value)
        {
            ConstDailySalary = value.SalDef.ConstDailySalary;
            BaseMonthlySalary = value.SalDef.BaseMonthlySalary;
            ConstHourlySalary = value.SalDef.ConstHourlySalary;
            SarparastiRight = value.SalDef.SarparastiRight;
            OtherAdvantages = value.SalDef.OtherAdvantages;
            HasInsurance = value.SalDef.HasInsurance;
            TakmiliInsurance = value.SalDef.TakmiliInsurance;
            MaxDailyInsurance = value.SalDef.MaxDailyInsurance;
            Housing = value.SalDef.Housing;
            ChildRight = value.SalDef.ChildRight;
            Attraction = value.SalDef.Attraction;
            Sanavat = value.SalDef.Sanavat;
            EmployerInsurance = value.SalDef.EmployerInsurance;
            Bon = value.SalDef.Bon;
            Transportation = value.SalDef.Transportation;
            Grocery = value.SalDef.Grocery;
            DailyPerf = value.SalDef.DailyPerf;
            MaxInsuranceSalary = value.SalDef.MaxInsuranceSalary;
            NormalMissionAmount = value.SalDef.NormalMissionAmount;
            // Throws if the ruling's payment method is not among the PaymentMethods options.
            PaymentMethod = PaymentMethods.First(a => a.Value == value.SalDef.PaymentMethod);
            // A missing date in the ruling becomes the default DateTime converted to Shamsi, not
            // null.
            RuznameSubmitDate = value.SalDef.RuznameSubmitDate.GetValueOrDefault().ConvertMiladiToShamsi();
        }
    }
}
