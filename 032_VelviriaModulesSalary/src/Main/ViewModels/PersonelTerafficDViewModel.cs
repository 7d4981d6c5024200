using System.Collections.ObjectModel;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Salary.Data.Service.Contracts;
using Velviria.Modules.Salary.Models.Dtos;
using PersianDateTime;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Salary.Main.ViewModels;

/// <summary>
/// Dialog opened from the menu for recording a personnel's attendance: one entry and one exit,
/// each as a date and a time, on a shift. The chosen personnel's recorded rows are listed.
/// </summary>
internal class PersonelTerafficDViewModel : BindableBase, IDialogAware
{
    private readonly ISalaryService salaryService;
    private readonly IDialogService dialogService;

    private FloatPersons person;
    private ShiftDto shift;
    private string entryDate = DateTime.Now.ConvertMiladiToShamsi();
    private TimeSpan entryTime;
    private string exitDate = DateTime.Now.ConvertMiladiToShamsi();
    private TimeSpan exitTime;

    public ObservableCollection<FloatPersons> Persons { get; set; } = new();
    public ObservableCollection<ShiftDto> Shifts { get; set; } = new();
    public ObservableCollection<SalPersonelTeraffics> Teraffics { get; set; } = new();

    /// <summary>
    /// Picking a person lists the attendance of that person's payroll record.
    /// </summary>
    public FloatPersons Person
    {
        get => person;
        set
        {
            SetProperty(ref person, value);
            RefreshTeraffics();
        }
    }

    public ShiftDto Shift
    {
        get => shift;
        set => SetProperty(ref shift, value);
    }

    public string EntryDate
    {
        get => entryDate;
        set => SetProperty(ref entryDate, value);
    }

    public TimeSpan EntryTime
    {
        get => entryTime;
        set => SetProperty(ref entryTime, value);
    }

    /// <summary>
    /// An exit after midnight is entered with the next day's date.
    /// </summary>
    public string ExitDate
    {
        get => exitDate;
        set => SetProperty(ref exitDate, value);
    }

    public TimeSpan ExitTime
    {
        get => exitTime;
        set => SetProperty(ref exitTime, value);
    }

    public DelegateCommand SubmitCommand { get; set; }

    public PersonelTerafficDViewModel(ISalaryService salaryService, IDialogService dialogService)
    {
        this.salaryService = salaryService;
        this.dialogService = dialogService;
        SubmitCommand = new DelegateCommand(Submit);
    }

    private async void Submit()
    {
        if (Person == null || Shift == null)
        {
            dialogService.ShowMessageDialog("هشدار", "پرسنل یا شیفت انتخاب نشده اند");
            return;
        }

        DateTime entry, exit;
        try
        {
            entry = PersianDateTime.Parse(EntryDate).ToDateTime();
            exit = PersianDateTime.Parse(ExitDate).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "تاریخ ورود یا خروج مشخص نشده است");
            return;
        }

        // Only the first payroll record of the person is used, as in the contracts dialog.
        await salaryService.InsertPersonelTeraffic(new SalPersonelTeraffics
        {
            PersonelId = Person.Personels.First().Id,
            ShiftId = Shift.Shift.Id,
            EntryDate = entry,
            EntryTime = EntryTime,
            ExitDate = exit,
            ExitTime = ExitTime
        });
        dialogService.ShowMessageDialog("پیغام", "تردد با موفقیت ثبت شد");
        RefreshTeraffics();
    }

    private async void RefreshTeraffics()
    {
        Teraffics.Clear();
        if (Person == null) return;
        Teraffics.AddRange(await salaryService.GetPersonelTeraffics(Person.Personels.First().Id));
    }

    #region [IDialogAware Implementation]
    public string Title => "ثبت تردد پرسنل";

    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// Only persons with a payroll record are offered.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        Persons.AddRange((await salaryService.GetPersonels()).Where(a => a.Personels != null && a.Personels.Any()));
        Shifts.AddRange(await salaryService.GetShifts());
    }
    #endregion
}
