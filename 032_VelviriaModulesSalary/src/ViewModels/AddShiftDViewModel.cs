/*
 * Collects a new salary shift in a Prism dialog: regular working days with a from/until time, plus
 * a separate set of part-time days with their own times, all bound as properties that raise change
 * notifications. When the dialog opens it sets the title and asks the salary service for a UId.
 * Submit checks the name, packs each set of day checkboxes into a WorkingDays value, builds a
 * SalShift and stores it through the service. It then closes the dialog with a Yes result that
 * carries the saved shift under the key "shift".
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Salary.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Salary.ViewModels;

internal class AddShiftDViewModel : BindableBase, IDialogAware
{
    /// <summary>
    /// Filled in by OnDialogOpened from the service and copied into the new shift as it stands;
    /// Submit does not check it.
    /// </summary>
    private int _uId;
    private string _subject;
    private string _name;
    private readonly ISalaryService _salaryService;
    private readonly IDialogService _dialogService;

    /// <summary>
    /// Regular shift: these seven flags become SalShift.WorkingDays and the two times below become
    /// FromTime and UntilTime.
    /// </summary>
    private bool _isSaturday;
    private bool _isSunday;
    private bool _isMonday;
    private bool _isTuesday;
    private bool _isWednesday;
    private bool _isThursday;
    private bool _isFriday;
    private TimeSpan _fromTime;
    private TimeSpan _untilTime;

    /// <summary>
    /// Part-time schedule, kept apart from the regular one: these flags become
    /// SalShift.PartTimeDays and the two times become PartFromTime and PartUntilTime. The code
    /// never compares the two sets.
    /// </summary>
    private bool _isSaturdayPart;
    private bool _isSundayPart;
    private bool _isMondayPart;
    private bool _isTuesdayPart;
    private bool _isWednesdayPart;
    private bool _isThursdayPart;
    private bool _isFridayPart;
    private TimeSpan _fromTimePart;
    private TimeSpan _untilTimePart;

    public TimeSpan FromTime
    {
        get => _fromTime;
        set => SetProperty(ref _fromTime, value);
    }
    public TimeSpan UntilTime
    {
        get => _untilTime;
        set => SetProperty(ref _untilTime, value);
    }
    public bool IsSaturday
    {
        get => _isSaturday;
        set => SetProperty(ref _isSaturday, value);
    }
    public bool IsSunday
    {
        get => _isSunday;
        set => SetProperty(ref _isSunday, value);
    }
    public bool IsMonday
    {
        get => _isMonday;
        set => SetProperty(ref _isMonday, value);
    }
    public bool IsTuesday
    {
        get => _isTuesday;
        set => SetProperty(ref _isTuesday, value);
    }
    public bool IsWednesday
    {
        get => _isWednesday;
        set => SetProperty(ref _isWednesday, value);
    }
    public bool IsThursday
    {
        get => _isThursday;
        set => SetProperty(ref _isThursday, value);
    }
    public bool IsFriday
    {
        get => _isFriday;
        set => SetProperty(ref _isFriday, value);
    }

    public TimeSpan FromTimePart
    {
        get => _fromTimePart;
        set => SetProperty(ref _fromTimePart, value);
    }
    public TimeSpan UntilTimePart
    {
        get => _untilTimePart;
        set => SetProperty(ref _untilTimePart, value);
    }
    public bool IsSaturdayPart
    {
        get => _isSaturdayPart;
        set => SetProperty(ref _isSaturdayPart, value);
    }
    public bool IsSundayPart
    {
        get => _isSundayPart;
        set => SetProperty(ref _isSundayPart, value);
    }
    public bool IsMondayPart
    {
        get => _isMondayPart;
        set => SetProperty(ref _isMondayPart, value);
    }
    public bool IsTuesdayPart
    {
        get => _isTuesdayPart;
        set => SetProperty(ref _isTuesdayPart, value);
    }
    public bool IsWednesdayPart
    {
        get => _isWednesdayPart;
        set => SetProperty(ref _isWednesdayPart, value);
    }
    public bool IsThursdayPart
    {
        get => _isThursdayPart;
        set => SetProperty(ref _isThursdayPart, value);
    }
    public bool IsFridayPart
    {
        get => _isFridayPart;
        set => SetProperty(ref _isFridayPart, value);
    }
    public int UId
    {
        get => _uId;
        set => SetProperty(ref _uId, value);
    }
    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }
    public string Subject
    {
        get => _subject;
        set => SetProperty(ref _subject, value);
    }
    public DelegateCommand SubmitCommand { get; set; }

    public AddShiftDViewModel
        (
        ISalaryService salaryService,
        IDialogService dialogService
        )
    {
        _salaryService = salaryService;
        _dialogService = dialogService;

        SubmitCommand = new DelegateCommand(Submit);
    }

    /// <summary>
    /// Name is the only field validated. A null or empty name shows a warning and returns, leaving
    /// the dialog open with every input kept.
    /// </summary>
    private async void Submit()
    {
        if (string.IsNullOrEmpty(Name))
        {
            _dialogService.ShowMessageDialog("هشدار", "نام مشخص نشده است");
            return;
        }

        var workingDay = GetWorkingDays();
        var partTimeDays = GetPartTimeDays();
        var shift = new SalShift
        {
            WorkingDays = workingDay,
            FromTime = FromTime,
            Name = Name,
            UId = UId,
            UntilTime = UntilTime,
            PartTimeDays = partTimeDays,
            PartFromTime = FromTimePart,
            PartUntilTime = UntilTimePart,
        };
        // The shift returned by the service replaces the local object, so the opener receives what
        // the service gave back.
        shift = await _salaryService.InsertShift(shift);
        _dialogService.ShowMessageDialog("پیغام", "شیفت با موفقیت تعریف شد");
        DialogParameters parameters = new()
        {
            { "shift", shift }
        };
        // A Yes result with the "shift" parameter tells the opener a shift was added, and it is
        // sent only after the insert completes.
        RequestClose.Invoke(new DialogResult(ButtonResult.Yes, parameters));
    }

    /// <summary>
    /// Adds the WorkingDays value of each checked day to one int and casts it back. Unchecked days
    /// add nothing, so with no day checked the result is WorkingDays 0. Each day is added at most
    /// once.
    /// </summary>
    private WorkingDays GetWorkingDays()
    {
        var val = 0;
        if (IsSaturday) val += (int)WorkingDays.Saturday;
        if (IsSunday) val += (int)WorkingDays.Sunday;
        if (IsMonday) val += (int)WorkingDays.Monday;
        if (IsTuesday) val += (int)WorkingDays.Tuesday;
        if (IsWednesday) val += (int)WorkingDays.Wednesday;
        if (IsThursday) val += (int)WorkingDays.Thursday;
        if (IsFriday) val += (int)WorkingDays.Friday;
        return (WorkingDays)val;
    }

    /// <summary>
    /// Same packing as GetWorkingDays for the part-time checkboxes.
    /// </summary>
    private WorkingDays GetPartTimeDays()
    {
        var val = 0;
        if (IsSaturdayPart) val += (int)WorkingDays.Saturday;
        if (IsSundayPart) val += (int)WorkingDays.Sunday;
        if (IsMondayPart) val += (int)WorkingDays.Monday;
        if (IsTuesdayPart) val += (int)WorkingDays.Tuesday;
        if (IsWednesdayPart) val += (int)WorkingDays.Wednesday;
        if (IsThursdayPart) val += (int)WorkingDays.Thursday;
        if (IsFridayPart) val += (int)WorkingDays.Friday;
        return (WorkingDays)val;
    }

    /// <summary>
    /// Prism uses this as the dialog caption; it follows Subject, which OnDialogOpened sets.
    /// </summary>
    public string Title => Subject;
    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// Runs when Prism opens the dialog and ignores its parameters. The UId is fetched here, before
    /// any editing, and Submit saves that value unless the bound UId changes in between.
    /// </summary>
    public void OnDialogOpened(IDialogParameters parameters)
    {
        Subject = $"تعریف شیفت کاری جدید";
        UId = _salaryService.GetLatestShiftUId();
    }
}
