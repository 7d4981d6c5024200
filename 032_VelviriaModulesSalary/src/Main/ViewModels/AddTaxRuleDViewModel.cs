/*
 * Backs a dialog that lists salary tax rules and lets the user add a rule or change an existing
 * one through a single form. Opening the dialog loads the list. Edit marks a listed rule as the
 * one to change. Submit validates the amounts and rejects a range that overlaps another rule, then
 * either updates the marked rule or inserts a new one through ISalaryService. After each save the
 * form returns to add mode and the list is reloaded from the service.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Velviria.Modules.Salary.Data.Models.Dtos;
using Velviria.Modules.Salary.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
namespace Velviria.Modules.Salary.Main.ViewModels;

internal class AddTaxRuleDViewModel : BindableBase, IDialogAware
{
    private readonly ISalaryService salaryService;
    private readonly IDialogService dialogService;


    #region [Property]
    int fromSalary;
    public int FromSalary
    {
        get => fromSalary;
        set => SetProperty(ref fromSalary, value);
    }
    int untilSalary;
    public int UntilSalary
    {
        get => untilSalary;
        set => SetProperty(ref untilSalary, value);
    }
    decimal taxPercent;
    public decimal TaxPercent
    {
        get => taxPercent;
        set => SetProperty(ref taxPercent, value);
    }

    string subject = "افزودن قاعده مالیاتی جدید";
    public string Subject
    {
        get => subject;
        set => SetProperty(ref subject, value);
    }

    public ObservableCollection<TaxRuleDto> TaxRules { get; set; } = new ObservableCollection<TaxRuleDto>();

    /// <summary>
    /// isEdit and editedTaxRule together make Submit update instead of insert; Edit sets both and
    /// every completed Submit clears them.
    /// </summary>
    private bool isEdit = false;
    private SalTaxRules? editedTaxRule = null;
    public TaxRuleDto TaxRule
    {
        get => taxRule;
        set => SetProperty(ref taxRule, value);
    }
    public DelegateCommand<TaxRuleDto> EditTaxRuleCommand { get; set; }
    public DelegateCommand SubmitCommand { get; set; }
    #endregion

    #region constructor
    public AddTaxRuleDViewModel(ISalaryService salaryService, IDialogService dialogService)
    {
        this.salaryService = salaryService;
        this.dialogService = dialogService;
        EditTaxRuleCommand = new DelegateCommand<TaxRuleDto>(Edit);
        SubmitCommand = new DelegateCommand(Submit);
    }

    #endregion



    TaxRuleDto taxRule;

    #region Methods
    private async void Submit()
    {
        // Both bounds may be zero or equal. From 500 with Until 300, or any negative value, is
        // rejected before anything is saved.
        if (FromSalary < 0
            || UntilSalary < 0
            || UntilSalary < FromSalary
            || TaxPercent < 0)
        {
            dialogService.ShowMessageDialog("هشدار", "مبالغ بدرستی انتخاب نشده اند.");
            return;
        }

        // Checked before the edited entity's fields are assigned, so a rejected submit leaves the
        // listed rule's values unchanged.
        if (HasConflict(editedTaxRule))
        {
            dialogService.ShowMessageDialog("هشدار", "تداخل مبالغ بین این قاعده مالیاتی با سایر قواعد مالیاتی وجود دارد");
            return;
        }


        if (isEdit && editedTaxRule != null)
        {
            editedTaxRule.FromSalary = FromSalary;
            editedTaxRule.ToSalary = UntilSalary;
            editedTaxRule.TaxPercent = TaxPercent;
            editedTaxRule = await salaryService.UpdateTaxRule(editedTaxRule);
        }
        else
        {
            var newTaxRule = await salaryService.InsertTaxRule
           (
                  new()
                  {
                      FromSalary = FromSalary,
                      ToSalary = UntilSalary,
                      TaxPercent = TaxPercent
                  });
        }
        // Returns the form to add mode, so the next submit inserts unless Edit is called again.
        isEdit = false;
        editedTaxRule = null;
        FromSalary = UntilSalary = 0;
        TaxPercent = 0;
        Subject = "افزودن قاعده مالیاتی جدید";

        await RefreshTaxRules();
    }

    private bool HasConflict(SalTaxRules? editedTaxRule)
    {
        // ToList makes a separate list, so removing the edited rule below does not touch TaxRules.
        var LocalTaxRules = TaxRules.Select(a => a.TaxRule).ToList();
        if (editedTaxRule != null)
        {
            // The rule being edited is left out so that its own stored range is not reported as a
            // conflict.
            LocalTaxRules.Remove(editedTaxRule);
        }
        foreach (var item in LocalTaxRules)
        {

            // With an existing rule from 0 to 1000, From 1000 and Until 2000 conflicts through the
            // second test (2000 > 0 and 1000 <= 1000), so ranges that share an end point count as
            // overlapping. From 1500 and Until 2000 passes both tests.
            if (FromSalary >= item.FromSalary && FromSalary < item.ToSalary
                || UntilSalary > item.FromSalary && FromSalary <= item.ToSalary)
            {
                return true;
            }
        }
        return false;
    }

    private async Task RefreshTaxRules()
    {
        // Clearing and refilling on each call makes the list show the service's stored rules
        // rather than any in-place changes.
        TaxRules.Clear();
        TaxRules.AddRange(await salaryService.GetTaxRules());
    }

    /// <summary>
    /// A null selection is ignored. Otherwise only the target entity and the heading change,
    /// switching Submit to update.
    /// </summary>
    private void Edit(TaxRuleDto taxRule)
    {
        if (taxRule == null)
        {
            return;
        }
        isEdit = true;
        editedTaxRule = taxRule.TaxRule;
        Subject = "ویرایش قاعده مالیاتی انتخاب شده";
    }
    #endregion


    #region [IDialogAware Implementation]
    public string Title => "مدیریت قواعد مالیاتی";

    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {

    }

    /// <summary>
    /// Runs each time the dialog opens, so the list starts from the service's current rules.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        await RefreshTaxRules();
    }
    #endregion

}
