/*
 * Shows the salary rulings list in a navigation region. The first navigation loads all rulings
 * from ISalaryService, and the add command opens a dialog whose returned ruling is appended
 * without reloading the list.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Entities;
using Velviria.Modules.Salary.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Salary.ViewModels;

internal class RulingsListViewModel : ViewModelBase, INavigationAware
{
    #region Properties
    /// <summary>
    /// Stops later navigations from loading the rulings again and duplicating them.
    /// </summary>
    private bool isLoaded;
    public DelegateCommand AddCommand { get; set; }

    public ObservableCollection<SalRulings> Rulings
    {
        get;
        set;
    } = new();

    readonly IDialogService dialogService;
    readonly ISalaryService salaryService;

    public RulingsListViewModel(
        IDialogService dialogService,
        ISalaryService salaryService)
    {
        Title = "لیست تنظیمات حقوق و دستمزد";
        AddCommand = new(Add);
        this.dialogService = dialogService;
        this.salaryService = salaryService;
    }

    #endregion

    #region Methods
    private void Add()
    {
        dialogService.ShowDialog("AddRulingDView", r =>
        {
            // Other results add nothing; on Yes the new ruling is read from the "ruling"
            // parameter.
            if (r.Result == ButtonResult.Yes)
            {
                Rulings.Add(r.Parameters.GetValue<SalRulings>("ruling"));
            }
        });
    }
    #endregion

    #region EventHandlers

    public override bool IsRepeat => false;

    /// <summary>
    /// Returning true lets Prism reuse this instance, so isLoaded and the list carry over between
    /// navigations.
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
            Rulings.AddRange(await salaryService.GetRulings());

            isLoaded = true;
        }
    }
    #endregion
}
