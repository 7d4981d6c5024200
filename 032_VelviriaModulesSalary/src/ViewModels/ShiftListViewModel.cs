/*
 * Shows the work shifts list in a navigation region. The first navigation fills it from
 * ISalaryService, and the add command opens a dialog whose returned shift is wrapped in a new
 * ShiftDto and appended.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Modules.Salary.Data.Service.Contracts;
using Velviria.Modules.Salary.Models.Dtos;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Salary.ViewModels;

internal class ShiftListViewModel : ViewModelBase, INavigationAware
{
    #region fields and properties
    readonly ISalaryService salaryService;
    readonly IDialogService dialogService;
    /// <summary>
    /// Set after the first load so that later navigations do not add the shifts a second time.
    /// </summary>
    private bool isLoaded;

    public DelegateCommand AddCommand { get; set; }

    public ObservableCollection<ShiftDto> Shifts
    {
        get;
        set;
    } = new();

    #endregion
    #region ctor
    public ShiftListViewModel(
        ISalaryService salaryService,
        IDialogService dialogService)
    {
        this.salaryService = salaryService;
        this.dialogService = dialogService;

        AddCommand = new(Add);

        Title = "شیفت های کاری";
    }
    #endregion

    #region methods
    private void Add()
    {
        dialogService.ShowDialog("AddShiftDView", r =>
        {
            // Other results add nothing; on Yes the dialog's "shift" parameter becomes the Shift
            // of a new ShiftDto, and its other members keep their defaults.
            if (r.Result == ButtonResult.Yes)
            {
                Shifts.Add(new()
                {
                    Shift = r.Parameters.GetValue<Velviria.Models.Entities.SalShift>("shift")
                });
            }
        });
    }
    #endregion

    #region EventHandlers
    public override bool IsRepeat => false;

    /// <summary>
    /// Returning true lets Prism reuse this instance, so isLoaded and the loaded shifts persist
    /// when the user navigates back.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (!isLoaded)
        {
            Shifts.AddRange(await salaryService.GetShifts());
            isLoaded = true;
        }
    }
    #endregion
}
