using System.Collections.ObjectModel;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Entities;
using Velviria.Modules.Salary.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Salary.Main.ViewModels;

// The personnel list: a person's details are edited in EditPersonelDView and contracts are kept in
// PersonelContractDView, both opened with the person under "person".
internal class PersonelListViewModel : ViewModelBase, INavigationAware
{
    private readonly ISalaryService salaryService;
    private readonly IDialogService dialogService;
    private FloatPersons person;

    public ObservableCollection<FloatPersons> Persons { get; set; } = new();

    public FloatPersons Person
    {
        get => person;
        set => SetProperty(ref person, value);
    }

    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand<FloatPersons> EditCommand { get; set; }
    public DelegateCommand<FloatPersons> ContractsCommand { get; set; }

    public PersonelListViewModel(ISalaryService salaryService, IDialogService dialogService)
    {
        Title = "لیست پرسنل";
        this.salaryService = salaryService;
        this.dialogService = dialogService;
        RefreshCommand = new DelegateCommand(Refresh);
        EditCommand = new DelegateCommand<FloatPersons>(Edit);
        ContractsCommand = new DelegateCommand<FloatPersons>(ShowContracts);
    }

    private async void Refresh()
    {
        Persons.Clear();
        Persons.AddRange(await salaryService.GetPersonels());
    }

    private void Edit(FloatPersons obj)
    {
        if (obj == null) return;
        dialogService.ShowDialog("EditPersonelDView", new DialogParameters { { "person", obj } }, r =>
        {
            if (r.Result == ButtonResult.Yes)
                Refresh();
        });
    }

    private void ShowContracts(FloatPersons obj)
    {
        if (obj == null) return;
        if (obj.Personels == null || !obj.Personels.Any())
        {
            dialogService.ShowMessageDialog("هشدار", "اطلاعات پرسنلی وارد نشده است");
            return;
        }
        dialogService.ShowDialog("PersonelContractDView", new DialogParameters { { "person", obj } }, r => { });
    }

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (!Persons.Any())
            Refresh();
    }
}
