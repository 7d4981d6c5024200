/*
 * Backs a dialog that creates or edits a customer group. OnDialogOpened fills OutsideCustomers
 * from GetWithoutGroupPersons. When an "editedGroup" parameter is present, it also switches to
 * edit mode and loads that group's members and name. The add and remove commands move a person
 * between the two lists, and Submit saves InsideCustomers as the group's items. Submit updates in
 * edit mode and inserts otherwise, then closes with OK; only an insert returns the saved group,
 * under "group".
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Elevator.Main.ViewModels;

internal class ElCustomerGroupDViewModel : BindableBase, IDialogAware
{
    private readonly IElevatorService service;
    private readonly IDialogService dialogService;

    private string name;
    private FloatPersons insideCustomer;
    private FloatPersons outsideCustomer;
    /// <summary>
    /// isEdit and editedGroup are set only in OnDialogOpened, and Submit takes the update path only
    /// when both are set.
    /// </summary>
    private bool isEdit;
    private ElPersonGroup editedGroup;

    public FloatPersons InsideCustomer
    {
        get { return insideCustomer; }
        set { SetProperty(ref insideCustomer, value); }
    }

    public FloatPersons OutsideCustomer
    {
        get { return outsideCustomer; }
        set { SetProperty(ref outsideCustomer, value); }
    }

    public string Name
    {
        get { return name; }
        set { SetProperty(ref name, value); }
    }

    public DelegateCommand<FloatPersons> AddCustomerCommand { get; set; }
    public DelegateCommand<FloatPersons> RemoveCustomerCommand { get; set; }
    public DelegateCommand SubmitCommand { get; set; }
    public ObservableCollection<FloatPersons> InsideCustomers { get; set; } = new();
    public ObservableCollection<FloatPersons> OutsideCustomers { get; set; } = new();

    public ElCustomerGroupDViewModel(IElevatorService service, IDialogService dialogService)
    {
        this.service = service;
        this.dialogService = dialogService;

        AddCustomerCommand = new DelegateCommand<FloatPersons>(AddCustomer);
        RemoveCustomerCommand = new DelegateCommand<FloatPersons>(RemoveCustomer);
        SubmitCommand = new DelegateCommand(Submit);
    }

    async void Submit()
    {
        // A missing name or an empty member list shows a warning and keeps the dialog open.
        if (string.IsNullOrEmpty(this.Name) || !this.InsideCustomers.Any())
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را وارد کنید");
            return;
        }

        IDialogParameters parameters = new DialogParameters();
        if (this.isEdit && editedGroup != null)
        {
            editedGroup.Name = this.Name;
            // The member list is rebuilt from InsideCustomers, so removed people drop out. These
            // items carry only PersonId, while the insert path also sets Person.
            editedGroup.Items=this.InsideCustomers.Select(a=>new ElPersonGroupItem { PersonId=a.Id }).ToList();
            editedGroup = await this.service.UpdatePersonGroup(editedGroup);
        }
        else
        {
            var group = new ElPersonGroup
            {
                Name = this.Name,
                Items = this.InsideCustomers.Select(a => new ElPersonGroupItem { PersonId = a.Id, Person = a }).ToList()
            };

            group = await this.service.InsertPersonGroup(group);
            // ElCustomerListViewModel.AddGroup reads this "group" value to append the new group.
            // The edit path sends no parameter because its caller, EditGroup, refreshes instead.
            parameters.Add("group", group);
        }

        this.RequestClose.Invoke(new DialogResult(ButtonResult.OK, parameters));
    }

    private void RemoveCustomer(FloatPersons person)
    {
        // A null argument, such as no selected row, is ignored; AddCustomer does the same.
        if (person is null)
            return;
        this.InsideCustomers.Remove(person);
        this.OutsideCustomers.Add(person);
    }

    private void AddCustomer(FloatPersons person)
    {
        if (person is null)
            return;
        this.InsideCustomers.Add(person);
        this.OutsideCustomers.Remove(person);
    }

    public string Title => "مدیریت گروه بندی مشتریان";

    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        // Ungrouped people are loaded before the edit check, so in edit mode the two lists come
        // from separate sources.
        this.OutsideCustomers.AddRange(await this.service.GetWithoutGroupPersons());
        if (parameters.ContainsKey("editedGroup"))
        {
            isEdit = true;
            // The value arrives wrapped in NumericDto, as sent by
            // ElCustomerListViewModel.EditGroup, and only its Item is kept.
            editedGroup = parameters.GetValue<NumericDto<ElPersonGroup>>("editedGroup").Item;
            this.InsideCustomers.AddRange(editedGroup.Items.Select(a => a.Person));
            this.Name = editedGroup.Name;
        }
    }
}
