/*
 * Drives a dialog that shows, recalculates and saves one employee's pay slip for a date range.
 * OnDialogOpened loads the tax rules, then fills the editable properties from the slip already
 * saved in the passed PaySlipDto or, when there is none, from the contract's salary definition.
 * Most setters start a recalculation chain. CalculateExtras builds earnings, insurance shares and
 * tax, then CalculateSumShortages and CalculateSumSalary give deductions and net pay. The private
 * rate and hour values, totalDays and taxRules are shared by these steps, so they must be set
 * before the setters that read them. Submit creates or updates the slip through ISalaryService and
 * closes the dialog.
 */
using Velviria.Models.Entities;
using Velviria.Modules.Salary.Models.Dtos;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Salary.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Linq;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Modules.Salary.ViewModels;

/// <summary>
/// Implements IDialogAware, so the Prism dialog service passes the inputs to OnDialogOpened and
/// waits on RequestClose for the result.
/// </summary>
internal class PersonelPaySlipDViewModel : BindableBase, IDialogAware
{
    #region ctr

    /// <summary>
    /// Runs Submit; no CanExecute predicate is given, so the command is always enabled.
    /// </summary>
    public DelegateCommand SubmitCommand { get; set; }

    public PersonelPaySlipDViewModel(
        ISalaryService salService)
    {
        SubmitCommand = new(Submit);
        this.salService = salService;
    }
    #endregion

    #region properties
    /// <summary>
    /// Loaded in OnDialogOpened before any setter runs, because every earnings recalculation looks
    /// up a tax bracket here.
    /// </summary>
    List<SalTaxRules>? taxRules;
    /// <summary>
    /// Rate for extra, nobat and shortage hours: BaseMonthlySalary / (DailyPerf * 30), e.g.
    /// 24,000,000 / (8 * 30) = 100,000.
    /// </summary>
    decimal hourlySalary;
    /// <summary>
    /// Money values derived from the hour properties; CalculateExtras and CalculateSumShortages
    /// fold them into the totals.
    /// </summary>
    decimal extraHoursValue;
    decimal nobatHoursValue;
    decimal hourlyShortagesValue;
    /// <summary>
    /// Dialog input holding the contract, its default working days and any saved slip.
    /// </summary>
    PaySlipDto personelPaySlip;
    /// <summary>
    /// The saved slip being edited, or null for a new one; Submit creates it when null and replaces
    /// it with the entity the service returns.
    /// </summary>
    SalPaySlips paySlip;
    /// <summary>
    /// Days in the period, from the daysCount parameter; the divisor when prorating base salary.
    /// </summary>
    int totalDays;
    /// <summary>
    /// Percent of the last bracket found by CalculateTax; Submit stores it on the slip.
    /// </summary>
    decimal taxPercent;
    public string Title => "اطلاعات فیش حقوقی پرسنل";
    /// <summary>
    /// Changing this or OtherShortages refreshes only deductions and net pay, not the earnings
    /// chain.
    /// </summary>
    public decimal TakmiliInsurance
    {
        get { return takmiliInsurance; }
        set
        {
            SetProperty(ref takmiliInsurance, value);
            CalculateSumShortages();
        }
    }

    public decimal OtherShortages
    {
        get { return otherShortages; }
        set
        {
            SetProperty(ref otherShortages, value);
            CalculateSumShortages();
        }
    }

    /// <summary>
    /// Each shortage hour is deducted at twice hourlySalary, through CalculateShortageHours.
    /// </summary>
    public TimeSpan ShortageHours
    {
        get { return shortageHours; }
        set
        {
            SetProperty(ref shortageHours, value);
            CalculateShortageHours(value.TotalHours);
        }
    }

    public decimal PayBaseSalary
    {
        get { return payBaseSalary; }
        set
        {
            SetProperty(ref payBaseSalary, value);
        }
    }

    public decimal PaySumSalary
    {
        get { return paySumSalary; }
        set
        {
            SetProperty(ref paySumSalary, value);
        }
    }

    public decimal PaySumTax
    {
        get { return paySumTax; }
        set
        {
            SetProperty(ref paySumTax, value);
        }
    }

    public decimal PayContainInsurance
    {
        get { return payContainInsurance; }
        set
        {
            SetProperty(ref payContainInsurance, value);
        }
    }
    public decimal PayWithoutInsurance
    {
        get { return payWithoutInsurance; }
        set
        {
            SetProperty(ref payWithoutInsurance, value);
        }
    }

    public decimal PaySumContainAndNonContainInsurance
    {
        get { return paySumContainAndNonContainInsurance; }
        set
        {
            SetProperty(ref paySumContainAndNonContainInsurance, value);
        }
    }

    public decimal PaySumCash
    {
        get { return paySumCash; }
        set
        {
            SetProperty(ref paySumCash, value);
        }
    }

    public decimal PaySumUncash
    {
        get { return paySumUncash; }
        set
        {
            SetProperty(ref paySumUncash, value);
        }
    }

    public decimal PayPersonelInsurance
    {
        get { return payPersonelInsurance; }
        set
        {
            SetProperty(ref payPersonelInsurance, value);
        }
    }

    public decimal PayCompanyInsurance
    {
        get { return payCompanyInsurance; }
        set
        {
            SetProperty(ref payCompanyInsurance, value);
        }
    }

    public decimal PayBikariInsurance
    {
        get { return payBikariInsurance; }
        set
        {
            SetProperty(ref payBikariInsurance, value);
        }
    }

    public decimal PaySumShortages
    {
        get { return paySumShortages; }
        set
        {
            SetProperty(ref paySumShortages, value);
        }
    }

    public decimal PayFinalSalary
    {
        get { return payFinalSalary; }
        set
        {
            SetProperty(ref payFinalSalary, value);
        }
    }

    public int WorkingDays
    {
        get { return workingDays; }
        set
        {
            SetProperty(ref workingDays, value);
            // Prorates base salary from the saved slip's SalDef when there is one, else the
            // contract's, then reruns the whole chain; totalDays and personelPaySlip must already
            // be set.
            SetSalaryValues(value, paySlip?.SalDef ?? personelPaySlip.Contract.SalDef);
        }
    }

    public TimeSpan ExtraHours
    {
        get { return extraHours; }
        set
        {
            SetProperty(ref extraHours, value);
            CalculateExtraHours(value.TotalHours);
        }
    }
    public TimeSpan NobatHours
    {
        get { return nobatHours; }
        set
        {
            SetProperty(ref nobatHours, value);
            CalculateNobatHours(value.TotalHours);
        }
    }

    public TimeSpan NightHours
    {
        get { return nightHours; }
        set { SetProperty(ref nightHours, value); }
    }

    public TimeSpan MissionHours
    {
        get { return missionHours; }
        set { SetProperty(ref missionHours, value); }
    }

    public TimeSpan VacationHours
    {
        get { return vacationHours; }
        set { SetProperty(ref vacationHours, value); }
    }

    public decimal ConstDailySalary
    {
        get { return constDailySalary; }
        set { SetProperty(ref constDailySalary, value); }
    }

    public decimal ConstHourlySalary
    {
        get { return constHourlySalary; }
        set { SetProperty(ref constHourlySalary, value); }
    }

    /// <summary>
    /// Each allowance setter reruns CalculateExtras, so earnings, insurance, tax and net pay stay
    /// in step with the edit.
    /// </summary>
    public decimal Sanavat
    {
        get { return sanavat; }
        set { SetProperty(ref sanavat, value); CalculateExtras(); }
    }
    public decimal ChildRight
    {
        get { return childRight; }
        set { SetProperty(ref childRight, value); CalculateExtras(); }
    }
    public decimal Attraction
    {
        get { return attraction; }
        set { SetProperty(ref attraction, value); CalculateExtras(); }
    }
    public decimal Bon
    {
        get { return bon; }
        set { SetProperty(ref bon, value); CalculateExtras(); }
    }
    public decimal Transportation
    {
        get { return transportation; }
        set { SetProperty(ref transportation, value); CalculateExtras(); }
    }
    public decimal Grocery
    {
        get { return grocery; }
        set { SetProperty(ref grocery, value); CalculateExtras(); }
    }
    public decimal SarparastiRight
    {
        get { return sarparastiRight; }
        set { SetProperty(ref sarparastiRight, value); CalculateExtras(); }
    }

    public decimal Housing
    {
        get { return housing; }
        set { SetProperty(ref housing, value); CalculateExtras(); }
    }

    public decimal OtherAdvantages
    {
        get { return otherAdvantages; }
        set { SetProperty(ref otherAdvantages, value); CalculateExtras(); }
    }

    /// <summary>
    /// Reward counts toward the non-cash total together with the hour values.
    /// </summary>
    public decimal Reward
    {
        get { return reward; }
        set
        {
            SetProperty(ref reward, value);
            CalculateExtras();
        }
    }

    public string PersonName
    {
        get { return personName; }
        set { SetProperty(ref personName, value); }
    }
    public string Code
    {
        get { return code; }
        set { SetProperty(ref code, value); }
    }

    public string FromDate
    {
        get { return fromDate; }
        set { SetProperty(ref fromDate, value); }
    }

    public string UntilDate
    {
        get { return untilDate; }
        set { SetProperty(ref untilDate, value); }
    }

    public string PayDesc
    {
        get { return payDesc; }
        set { SetProperty(ref payDesc, value); }
    }

    decimal payBaseSalary;
    decimal paySumSalary;
    decimal paySumTax;
    decimal payContainInsurance;
    decimal payWithoutInsurance;
    decimal paySumContainAndNonContainInsurance;
    decimal paySumCash;
    decimal paySumUncash;
    decimal payPersonelInsurance;
    decimal payCompanyInsurance;
    decimal payBikariInsurance;
    decimal paySumShortages;
    decimal payFinalSalary;
    int workingDays;
    TimeSpan extraHours;
    TimeSpan nobatHours;
    TimeSpan nightHours;
    TimeSpan missionHours;
    TimeSpan vacationHours;
    decimal constDailySalary;
    decimal constHourlySalary;
    decimal sanavat;
    decimal childRight;
    decimal attraction;
    decimal bon;
    decimal transportation;
    decimal grocery;
    decimal sarparastiRight;
    decimal housing;
    decimal otherAdvantages;
    decimal reward;
    decimal takmiliInsurance;
    decimal otherShortages;
    TimeSpan shortageHours;
    string personName;
    string code;
    string fromDate;
    string untilDate;
    string payDesc;
    readonly ISalaryService salService;
    #endregion

    #region Methods
    async void Submit()
    {
        // A new slip copies the edited values plus a SalDef snapshot that mixes edited allowances
        // with fixed contract fields such as base salary, DailyPerf and payment method. Dates are
        // parsed back from the Shamsi strings shown in the dialog, and Month is the Persian month
        // of FromDate.
        if (paySlip == null)
            paySlip = new()
            {
                ContractId = personelPaySlip.Contract.Id,
                Desc = PayDesc,
                ExtraHoursTicks = ExtraHours.Ticks,
                FromDate = PersianDateTime.Parse(FromDate).ToDateTime(),
                Month = PersianDateTime.Parse(FromDate).Month,
                OtherShortages = OtherShortages,
                Reward = Reward,
                ShortageHoursTicks = ShortageHours.Ticks,
                UntilDate = PersianDateTime.Parse(UntilDate).ToDateTime(),
                Status = PaySlipStatuses.Temporary,
                WorkingDays = WorkingDays,
                TaxPercent = taxPercent,
                TaxTotal = PaySumTax,
                SalDef = new()
                {
                    Attraction = Attraction,
                    BaseMonthlySalary = personelPaySlip.Contract.SalDef.BaseMonthlySalary,
                    Bon = Bon,
                    ChildRight = ChildRight,
                    ConstDailySalary = ConstDailySalary,
                    ConstHourlySalary = ConstHourlySalary,
                    DailyPerf = personelPaySlip.Contract.SalDef.DailyPerf,
                    Grocery = Grocery,
                    HasInsurance = personelPaySlip.Contract.SalDef.HasInsurance,
                    Housing = Housing,
                    OtherAdvantages = OtherAdvantages,
                    PaymentMethod = personelPaySlip.Contract.SalDef.PaymentMethod,
                    RuznameSubmitDate = personelPaySlip.Contract.SalDef.RuznameSubmitDate,
                    Sanavat = Sanavat,
                    SarparastiRight = SarparastiRight,
                    Transportation = Transportation,
                    TakmiliInsurance = TakmiliInsurance,
                    PaySlipType = personelPaySlip.Contract.SalDef.PaySlipType,
                },
            };
        else
        {
            // An existing slip gets only these fields; its SalDef, dates and month keep their
            // stored values.
            paySlip.Desc = PayDesc;
            paySlip.ExtraHoursTicks = ExtraHours.Ticks;
            paySlip.OtherShortages = OtherShortages;
            paySlip.Reward = Reward;
            paySlip.ShortageHoursTicks = ShortageHours.Ticks;
            paySlip.WorkingDays = WorkingDays;
            paySlip.TaxPercent = taxPercent;
            paySlip.TaxTotal = PaySumTax;
        }

        // The service decides between insert and update; the entity it returns replaces paySlip.
        paySlip = await salService.InsertOrUpdatePaySlip(paySlip);

        // Closes with Yes only after the save completes; no parameters are passed back.
        RequestClose?.Invoke(new DialogResult(ButtonResult.Yes));
    }

    void SetSalaryValues(int workingDays, SalDefs def)
    {
        // Multiplies before dividing, e.g. 30,000,000 * 20 / 30 = 20,000,000; totalDays must be
        // nonzero, since decimal division by zero throws.
        PayBaseSalary = def.BaseMonthlySalary
            * (decimal)workingDays
            / totalDays;

        CalculateExtras();
    }

    private void CalculateExtraHours(double totalHours)
    {
        // Overtime is paid at 1.4 times the hourly rate: 100,000 * 1.4 * 2.5 h = 350,000.
        extraHoursValue = hourlySalary * 1.4m * (decimal)totalHours;
        CalculateExtras();
    }

    private void CalculateNobatHours(double totalHours)
    {
        // Nobat hours add 10% of the hourly rate: 100,000 * 0.1 * 3 h = 30,000.
        nobatHoursValue = hourlySalary * 0.1m * (decimal)totalHours;
        CalculateExtras();
    }

    private void CalculateExtras()
    {
        // Cash pay is the prorated base salary plus the fixed allowances; the hour values and
        // Reward go to the non-cash total below.
        PaySumCash =
            PayBaseSalary +
            Sanavat +
            ChildRight +
            Attraction +
            Bon +
            Transportation +
            Grocery +
            SarparastiRight +
            Housing +
            OtherAdvantages;

        PaySumUncash = extraHoursValue + nobatHoursValue + Reward;

        PaySumSalary = PaySumCash + PaySumUncash;

        // ChildRight is the one part left out of the insured amount, e.g. 25,000,000 total with
        // 2,000,000 ChildRight gives 23,000,000.
        PayContainInsurance = PaySumSalary - ChildRight;

        PayWithoutInsurance = ChildRight;

        PaySumContainAndNonContainInsurance = PayContainInsurance + PayWithoutInsurance;

        // Shares of the insured amount: 23,000,000 gives 1,610,000 employee, 4,600,000 company and
        // 690,000 unemployment; only the employee share is deducted in CalculateSumShortages.
        PayPersonelInsurance = PayContainInsurance * 0.07m;

        PayCompanyInsurance = PayContainInsurance * 0.2m;

        PayBikariInsurance = PayContainInsurance * 0.03m;

        // Tax comes before the shortages step because PaySumTax is one of the deductions.
        PaySumTax = CalculateTax(PaySumSalary);

        CalculateSumShortages();

        CalculateSumSalary();
    }

    private decimal CalculateTax(decimal paySumSalary)
    {
        // Housing and Bon are left out of taxable income. The bracket percent applies to the whole
        // taxable amount, so 20,000,000 in a 10% bracket gives 2,000,000.
        var includeTax = paySumSalary - Housing - Bon;
        var taxRule = GetTaxRule(includeTax);
        // No matching bracket means no tax.
        if (taxRule == null) return 0;
        taxPercent = taxRule.TaxPercent;
        if (taxPercent == 0) return 0;
        return includeTax * (taxPercent / 100);
    }

    private SalTaxRules? GetTaxRule(decimal includeTax)
    {
        // The lower bound is exclusive and the upper bound inclusive, so an amount equal to a
        // bracket's ToSalary falls in that bracket; if ranges overlap, the first rule in list
        // order wins.
        return taxRules.FirstOrDefault(a => a.FromSalary < includeTax && a.ToSalary >= includeTax);
    }

    private void CalculateSumShortages()
    {
        // Deductions are supplementary insurance, other shortages, the shortage-hour value, the
        // employee insurance share and tax; the company and unemployment shares are not included.
        PaySumShortages = TakmiliInsurance + OtherShortages + hourlyShortagesValue + PayPersonelInsurance + PaySumTax;

        CalculateSumSalary();
    }

    private void CalculateSumSalary()
    {
        // Net pay applies no floor, so it goes negative when deductions exceed earnings.
        PayFinalSalary = PaySumSalary - PaySumShortages;
    }

    private void CalculateShortageHours(double totalHours)
    {
        // Shortage hours cost twice the hourly rate: 100,000 * 2 * 1.5 h = 300,000.
        hourlyShortagesValue = hourlySalary * 2 * (decimal)totalHours;
        CalculateSumShortages();
    }

    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// Order matters here. taxRules loads first, the allowances are set before WorkingDays so the
    /// prorating run sees them all, and hourlySalary is computed before the hour properties that
    /// use it. Every setter recomputes the totals, so only the last run's values remain.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        personelPaySlip = parameters.GetValue<PaySlipDto>("paySlip");
        paySlip = personelPaySlip.PaySlip;

        var taxRulesDto = await salService.GetTaxRules();

        taxRules = taxRulesDto.Select(a => a.TaxRule).ToList();

        // Dates come from the saved slip when editing, else from the from/to parameters, and are
        // shown as Shamsi strings that Submit parses back.
        FromDate = (paySlip?.FromDate ?? parameters.GetValue<DateTime>("from")).ConvertMiladiToShamsi();
        UntilDate = (paySlip?.UntilDate ?? parameters.GetValue<DateTime>("to")).ConvertMiladiToShamsi();
        // Must be set before WorkingDays, whose setter divides by it.
        totalDays = parameters.GetValue<int>("daysCount");
        PersonName = personelPaySlip.Contract.Personel.FloatPerson.FloatItem.Name;
        Code = personelPaySlip.Contract.Code;

        // Each value prefers the saved slip's SalDef and falls back to the contract's when the
        // slip or its SalDef is null.
        Sanavat = paySlip?.SalDef?.Sanavat ?? personelPaySlip.Contract.SalDef.Sanavat;
        ChildRight = paySlip?.SalDef?.ChildRight ?? personelPaySlip.Contract.SalDef.ChildRight;
        Attraction = paySlip?.SalDef?.Attraction ?? personelPaySlip.Contract.SalDef.Attraction;
        Bon = paySlip?.SalDef?.Bon ?? personelPaySlip.Contract.SalDef.Bon;
        Transportation = paySlip?.SalDef?.Transportation ?? personelPaySlip.Contract.SalDef.Transportation;
        Grocery = paySlip?.SalDef?.Grocery ?? personelPaySlip.Contract.SalDef.Grocery;
        SarparastiRight = paySlip?.SalDef?.SarparastiRight ?? personelPaySlip.Contract.SalDef.SarparastiRight;
        Housing = paySlip?.SalDef?.Housing ?? personelPaySlip.Contract.SalDef.Housing;
        OtherAdvantages = paySlip?.SalDef?.OtherAdvantages ?? personelPaySlip.Contract.SalDef.OtherAdvantages;
        TakmiliInsurance = paySlip?.SalDef?.TakmiliInsurance ?? personelPaySlip.Contract.SalDef.TakmiliInsurance;

        WorkingDays = paySlip?.WorkingDays ?? personelPaySlip.WorkingDays;
        ConstDailySalary = paySlip?.SalDef?.ConstDailySalary ?? personelPaySlip.Contract.SalDef.ConstDailySalary;
        ConstHourlySalary = paySlip?.SalDef?.ConstHourlySalary ?? personelPaySlip.Contract.SalDef.ConstHourlySalary;

        // Always assumes 30 days in a month, whatever totalDays is.
        hourlySalary = (paySlip?.SalDef?.BaseMonthlySalary ?? personelPaySlip.Contract.SalDef.BaseMonthlySalary) / ((paySlip?.SalDef?.DailyPerf ?? personelPaySlip.Contract.SalDef.DailyPerf) * 30);

        // A new slip starts with zero extra and shortage hours, and zero other shortages and
        // reward.
        ExtraHours = paySlip == null ? TimeSpan.Parse("00:00") : TimeSpan.FromTicks(paySlip.ExtraHoursTicks);
        ShortageHours = paySlip == null ? TimeSpan.Parse("00:00") : TimeSpan.FromTicks(paySlip.ShortageHoursTicks);
        OtherShortages = paySlip?.OtherShortages ?? 0;
        Reward = paySlip?.Reward ?? 0;

        PayDesc = paySlip?.Desc ?? string.Empty;
    }
    #endregion
}
