/*
 * Collects the salary settings for a new ruling in a Prism dialog, builds a SalRulings record with
 * a nested SalDefs from the bound properties, and inserts it through the salary service. When the
 * dialog opens, UId is filled from the service's latest ruling UId. Submit runs three checks in
 * order: required fields, pay slip type, then the date string. It shows a warning and stops at the
 * first one that fails. On success it shows a confirmation and raises RequestClose with
 * ButtonResult.Yes, carrying the inserted ruling under the key "ruling". Every bound value sits in
 * a backing field set through SetProperty, so the view is notified of each change.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Salary.Data.Models;
using Velviria.Modules.Salary.Data.Service.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velviria.Modules.Salary.ViewModels
{
    /// <summary>
    /// Hosted by Prism's dialog service through IDialogAware, which calls OnDialogOpened when the
    /// dialog is shown and subscribes to RequestClose to close it.
    /// </summary>
    internal class AddRulingDViewModel : BindableBase, IDialogAware
    {
        decimal maxDailyInsurance;
        decimal housing;
        decimal childRight;
        decimal attraction;
        decimal sanavat;
        decimal employerInsurance;
        decimal bon;
        decimal transportation;
        decimal grocery;
        decimal dailyPerf;
        decimal maxInsuranceSalary;
        decimal normalMissionAmount;
        decimal takmiliInsurance;
        decimal otherAdvantages;
        decimal sarparastiRight;
        decimal constHourlySalary;
        decimal constDailySalary;
        decimal baseMonthlySalary;
        /// <summary>
        /// Holds one of the anonymous Title/Value items from PaymentMethods. Submit reads its Value
        /// member through dynamic binding, so an object without a Value property fails at runtime
        /// rather than at compile time.
        /// </summary>
        dynamic paymentMethod;
        int monthlyVacationDays;
        int monthlyVacationHours;
        int monthlyHours;
        /// <summary>
        /// Stays 0 until OnDialogOpened finishes loading it. ValidateForm rejects 0, so Submit
        /// refuses to save before that load completes.
        /// </summary>
        int uId;
        /// <summary>
        /// Kept as raw text and converted only in Submit, so a malformed value is caught there
        /// rather than when it is entered.
        /// </summary>
        string ruznameSubmitDate;
        string name;

        readonly IDialogService dialogService;
        readonly ISalaryService salaryService;
        private bool hasInsurance;
        /// <summary>
        /// Null until the user picks an item. Submit checks this separately from ValidateForm and
        /// shows its own message.
        /// </summary>
        private EnumModel<SalPaySlipTypes> paySlipType;

        /// <summary>
        /// نوع فیش حقوقی
        /// </summary>
        public EnumModel<SalPaySlipTypes> PaySlipType
        {
            get => paySlipType;
            set => SetProperty(ref paySlipType, value);
        }

        public decimal ConstDailySalary
        {
            get => constDailySalary;
            set => SetProperty(ref constDailySalary, value);
        }
        public decimal BaseMonthlySalary
        {
            get => baseMonthlySalary;
            set => SetProperty(ref baseMonthlySalary, value);
        }

        public decimal ConstHourlySalary
        {
            get => constHourlySalary;
            set => SetProperty(ref constHourlySalary, value);
        }

        public decimal SarparastiRight
        {
            get => sarparastiRight;
            set => SetProperty(ref sarparastiRight, value);
        }

        public decimal OtherAdvantages
        {
            get => otherAdvantages;
            set => SetProperty(ref otherAdvantages, value);
        }

        public bool HasInsurance
        {
            get => hasInsurance;
            set => SetProperty(ref hasInsurance, value);
        }

        public decimal TakmiliInsurance
        {
            get => takmiliInsurance;
            set => SetProperty(ref takmiliInsurance, value);
        }

        public int UId
        {
            get => uId;
            set => SetProperty(ref uId, value);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public decimal MaxDailyInsurance
        {
            get => maxDailyInsurance;
            set => SetProperty(ref maxDailyInsurance, value);
        }

        public decimal Housing
        {
            get => housing;
            set => SetProperty(ref housing, value);
        }

        public decimal ChildRight
        {
            get => childRight;
            set => SetProperty(ref childRight, value);
        }

        public decimal Attraction
        {
            get => attraction;
            set => SetProperty(ref attraction, value);
        }

        public decimal Sanavat
        {
            get => sanavat;
            set => SetProperty(ref sanavat, value);
        }

        public decimal EmployerInsurance
        {
            get => employerInsurance;
            set => SetProperty(ref employerInsurance, value);
        }

        public decimal Bon
        {
            get => bon;
            set => SetProperty(ref bon, value);
        }

        public decimal Transportation
        {
            get => transportation;
            set => SetProperty(ref transportation, value);
        }

        public decimal Grocery
        {
            get => grocery;
            set => SetProperty(ref grocery, value);
        }

        public decimal DailyPerf
        {
            get => dailyPerf;
            set => SetProperty(ref dailyPerf, value);
        }

        public int MonthlyHours
        {
            get => monthlyHours;
            set => SetProperty(ref monthlyHours, value);
        }

        public decimal MaxInsuranceSalary
        {
            get => maxInsuranceSalary;
            set => SetProperty(ref maxInsuranceSalary, value);
        }

        public decimal NormalMissionAmount
        {
            get => normalMissionAmount;
            set => SetProperty(ref normalMissionAmount, value);
        }

        public dynamic PaymentMethod
        {
            get => paymentMethod;
            set => SetProperty(ref paymentMethod, value);
        }

        public int MonthlyVacationDays
        {
            get => monthlyVacationDays;
            set => SetProperty(ref monthlyVacationDays, value);
        }

        public int MonthlyVacationHours
        {
            get => monthlyVacationHours;
            set => SetProperty(ref monthlyVacationHours, value);
        }

        public string RuznameSubmitDate
        {
            get => ruznameSubmitDate;
            set => SetProperty(ref ruznameSubmitDate, value);
        }

        public DelegateCommand SubmitCommand { get; set; }

        /// <summary>
        /// Projects each PaymentMethods enum member into an anonymous item, with its description as
        /// Title and the enum value as Value. The type is dynamic because anonymous types cannot be
        /// named. The Select is deferred, so each enumeration creates new objects, but anonymous
        /// types compare by property values, so a re-created item still equals the earlier one.
        /// </summary>
        public IEnumerable<dynamic> PaymentMethods { get; set; }
            = Enum.GetValues(typeof(PaymentMethods)).Cast<PaymentMethods>().Select(a => new
            {
                Title = a.GetDescription(),
                Value = a
            });

        /// <summary>
        /// Options for the pay slip picker; the chosen item is bound to PaySlipType.
        /// </summary>
        public List<EnumModel<SalPaySlipTypes>> PaySlipTypes { get; set; }
            = EnumModel<SalPaySlipTypes>.Items;

        public AddRulingDViewModel(IDialogService dialogService,
                                   ISalaryService salaryService)
        {
            // Created without a CanExecute predicate, so the command is always enabled and all
            // checks happen inside Submit.
            SubmitCommand = new DelegateCommand(Submit);
            this.dialogService = dialogService;
            this.salaryService = salaryService;
        }

        private async void Submit()
        {
            // Checked before PaySlipType, so if required fields are missing the generic message is
            // shown even when the pay slip type is also unset.
            if (!ValidateForm())
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات مورد نظر را تکمیل کنید");
            }
            else if (PaySlipType == null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوع حکم مشخص نشده است");
            }
            else
            {
                DateTime? date = null;
                // An unparseable or empty date string shows a warning and stops the submit.
                // ValidateForm only rejects a null string, not a malformed one.
                try
                {
                    // Reads the text as a Persian calendar date and converts it to a DateTime for
                    // the SalDef's RuznameSubmitDate.
                    date = PersianDateTime.Parse(RuznameSubmitDate).ToDateTime();
                }
                catch
                {
                    dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات مورد نظر را تکمیل کنید");
                    return;
                }

                // UId and Name go on the ruling itself and all other settings on its SalDef.
                // PaymentMethod.Value and PaySlipType.Value unwrap the picker selections into
                // plain enum values.
                var ruling = new SalRulings()
                {
                    SalDef = new SalDefs()
                    {
                        Attraction = Attraction,
                        RuznameSubmitDate = date,
                        Bon = Bon,
                        ChildRight = ChildRight,
                        DailyPerf = DailyPerf,
                        EmployerInsurance = EmployerInsurance,
                        Grocery = Grocery,
                        Housing = Housing,
                        MaxDailyInsurance = MaxDailyInsurance,
                        MaxInsuranceSalary = MaxInsuranceSalary,
                        NormalMissionAmount = NormalMissionAmount,
                        PaymentMethod = PaymentMethod.Value,
                        Sanavat = Sanavat,
                        Transportation = Transportation,
                        ConstDailySalary = ConstDailySalary,
                        ConstHourlySalary = ConstHourlySalary,
                        BaseMonthlySalary = BaseMonthlySalary,
                        HasInsurance = HasInsurance,
                        OtherAdvantages = OtherAdvantages,
                        SarparastiRight = SarparastiRight,
                        TakmiliInsurance = TakmiliInsurance,
                        PaySlipType = PaySlipType.Value,
                    },
                    UId = UId,
                    Name = Name
                };

                // The instance returned by the service replaces the one built above, so that
                // returned object is what reaches the caller.
                ruling = await salaryService.InsertRuling(ruling);
                dialogService.ShowMessageDialog("پیغام", "تنظیمات با موفقیت ثبت شد");

                // The caller reads the saved ruling from the result parameters under the key
                // "ruling", so this key must match what the opener looks for.
                DialogParameters parameters = new();
                parameters.Add("ruling", ruling);
                RequestClose(new DialogResult(ButtonResult.Yes, parameters));
            }
        }

        /// <summary>
        /// Returns true only when all of these hold: BaseMonthlySalary is nonzero, a payment method
        /// is selected, the date string is non-null, Name is non-empty and UId is nonzero. For
        /// example, BaseMonthlySalary = 0 with every other field filled returns false. An empty
        /// date string passes here and is rejected later by the parse in Submit.
        /// </summary>
        private bool ValidateForm()
        {
            return
            !(BaseMonthlySalary == decimal.Zero
            || PaymentMethod == null
            || RuznameSubmitDate == null
            || string.IsNullOrEmpty(Name)
            || UId == 0);
        }

        /// <summary>
        /// Read by Prism as the dialog window's title.
        /// </summary>
        public string Title => "افزودن تنظیمات حقوق و دستمزد";

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Always allows closing, so the user can dismiss the dialog without submitting, and no
        /// ruling is inserted.
        /// </summary>
        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Ignores the passed parameters. UId is set only after the await completes, so it stays 0
        /// while the request is pending, and the value loaded from the service is what Submit
        /// stores on the new ruling.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            UId = await salaryService.GetLatestRulingUId();
        }
    }
}
