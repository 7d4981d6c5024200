/*
 * Lists customers page by page. Refresh builds a CustomerFindRequest, optionally filtered by the
 * selected group, and stores it in request. It then computes TotalCount and TotalPages at 50 per
 * page and raises "RefreshFactors". The view calls GetPersons with skip and take, which reuses
 * that stored request and fetches one page synchronously. Changing Group to a non-null value, or
 * changing JustGroupPersons, triggers Refresh through the class's own PropertyChanged handler.
 * Groups is loaded on navigation, and the other commands open dialogs for adding or editing groups
 * and for viewing or editing customers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Models.Entities;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Models.Inputs;
using Velviria.Projects.Elevator.Data.Service;
using Velviria.Projects.Elevator.Main.Views;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Elevator.Main.ViewModels;

public class ElCustomerListViewModel : ViewModelBase, INavigationAware
{
    private readonly IElevatorService service;
    private readonly IDialogService dialogService;
    private readonly ISharedUserService sharedUserService;

    public int TotalCount { get => totalCount; set => SetProperty(ref totalCount, value); }
    public bool IsLock { get; set; }
    public int TotalPages { get => totalPages; set => SetProperty(ref totalPages, value); }
    /// <summary>
    /// Refresh sets this false and GetPersons sets it true after each page load.
    /// </summary>
    public bool NewDataRetrieved { get; set; }
    /// <summary>
    /// The backing field starts as true, so the first Refresh filters by group.
    /// </summary>
    public bool JustGroupPersons { get => justGroupPersons; set => SetProperty(ref justGroupPersons, value); }

    bool isBusy;
    NumericDto<ElPersonGroup> group;
    FullPersonDto customer;
    /// <summary>
    /// floatGroups and proviences are loaded on the first CustomerEdit and reused by every later
    /// edit.
    /// </summary>
    IEnumerable<FloatGroups> floatGroups;
    IEnumerable<MainProviences> proviences;
    /// <summary>
    /// GetPersons clears and refills this one list and returns it, so a previously returned result
    /// changes on the next page load.
    /// </summary>
    List<FullPersonDto> persons = new List<FullPersonDto>();

    public FullPersonDto Customer
    {
        get { return customer; }
        set { SetProperty(ref customer, value); }
    }

    public NumericDto<ElPersonGroup> Group
    {
        get { return group; }
        set { SetProperty(ref group, value); }
    }

    public bool IsBusy
    {
        get { return isBusy; }
        set { SetProperty(ref isBusy, value); }
    }

    public DelegateCommand RefreshCommand { get; set; }

    public DelegateCommand<FullPersonDto> ShowCustomerDetailCommand { get; set; }
    public DelegateCommand AddGroupCommand { get; set; }
    public DelegateCommand<NumericDto<ElPersonGroup>> EditGroupCommand { get; set; }
    public DelegateCommand<FullPersonDto> CustomerEditCommand { get; set; }
    public ObservableCollection<NumericDto<ElPersonGroup>> Groups { get; set; } = new ObservableCollection<NumericDto<ElPersonGroup>>();

    public ElCustomerListViewModel(IElevatorService service, IDialogService dialogService, ISharedUserService sharedUserService)
    {
        this.Title = "مدیریت مشتریان";
        this.service = service;
        this.dialogService = dialogService;
        this.sharedUserService = sharedUserService;
        this.RefreshCommand = new DelegateCommand(Refresh);
        this.ShowCustomerDetailCommand = new DelegateCommand<FullPersonDto>(ShowCustomerDetail);
        this.AddGroupCommand = new DelegateCommand(AddGroup);
        this.EditGroupCommand = new DelegateCommand<NumericDto<ElPersonGroup>>(EditGroup);
        this.CustomerEditCommand = new DelegateCommand<FullPersonDto>(CustomerEdit);
        // Subscribing to its own change notifications lets the Group and JustGroupPersons setters
        // drive reloading.
        this.PropertyChanged += ElCustomerListViewModel_PropertyChanged;
    }

    async void CustomerEdit(FullPersonDto person)
    {
        if (person is null)
        {
            return;
        }
        // The full person is fetched by id instead of passing the row's data to the dialog.
        var personToEdit = await service.GetPerson(person.Person.Id);
        if (this.floatGroups is null)
        {
            floatGroups = await service.GetFloatGroups();
        }

        if (proviences is null)
        {
            proviences = await sharedUserService.GetAllProviences();
        }

        var parameters = new DialogParameters
        {
            { "isEdited", true },
            { "person", personToEdit },
            { "groups", floatGroups?.AsEnumerable() },
            { "persons", new ObservableCollection<PersonDto>() },
            { "proviences",proviences.ToList() }
        };
        dialogService.ShowDialog("AddPersonDView", parameters, r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                // Reloads the list only when the dialog saves (it closes with Yes).
                this.RefreshCommand.Execute();
            }
        });
    }

    /// <summary>
    /// The wrapper is passed as is under "editedGroup", the key and type
    /// ElCustomerGroupDViewModel.OnDialogOpened reads. On OK, Refresh recounts customers but does
    /// not reload Groups, which is reloaded only in OnNavigatedTo.
    /// </summary>
    private void EditGroup(NumericDto<ElPersonGroup> editedGroup)
    {
        if (editedGroup is null)
        {
            return;
        }

        var parameters = new DialogParameters
        {
            { "editedGroup", editedGroup }
        };
        dialogService.ShowDialog("ElCustomerGroupDView", parameters, r =>
        {
            if (r.Result == ButtonResult.OK)
            {
                this.RefreshCommand.Execute();
            }
        });
    }

    private void AddGroup()
    {
        dialogService.ShowDialog("ElCustomerGroupDView", r =>
        {
            if (r.Result == ButtonResult.OK)
            {
                var group = r.Parameters.GetValue<ElPersonGroup>("group");
                // The number passed is Groups.Count + 1, so with three groups listed the new one
                // gets 4.
                this.Groups.Add(new NumericDto<ElPersonGroup>(group, Groups.Count + 1));
            }
        });
    }

    private void ElCustomerListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Group))
        {
            // Setting Group to null does not refresh, while any change to JustGroupPersons does.
            if (this.Group is not null)
            {
                RefreshCommand.Execute();
            }
        }
        else if (e.PropertyName == nameof(JustGroupPersons))
        {
            RefreshCommand.Execute();
        }
    }

    private void ShowCustomerDetail(FullPersonDto person)
    {
        if (person is null)
        {
            return;
        }
        // Only person.Person is wrapped into a CustomerDto. The dialog's result is ignored.
        var customerDto = new CustomerDto(person.Person);
        IDialogParameters p = new DialogParameters()
        {
            { "customer",customerDto}
        };

        dialogService.ShowDialog("ElManageCustomerDView", p, r =>
        {
        });
    }

    async void Refresh()
    {
        this.NewDataRetrieved = false;
        // With JustGroupPersons true, GroupId is the selected group's id, or 0 when no group is
        // selected. With it false, GroupId is null. The request is kept in the field so later
        // GetPersons calls use the same filter.
        request = new CustomerFindRequest
        {
            PersonName = null,
            GroupId = this.JustGroupPersons ? Group?.Item?.Id ?? 0 : null
        };

        // Dividing by 50M keeps the fraction for Ceiling. For example, 120 customers give 2.4 and
        // so 3 pages, and 0 customers give 0 pages.
        TotalPages = (int)Math.Ceiling(GetAllCustomersCount(request) / 50M);
        // "RefreshFactors" is not a property of this class; the notification acts as a signal to
        // whatever listens to PropertyChanged.
        RaisePropertyChanged("RefreshFactors");
    }

    decimal GetAllCustomersCount(CustomerFindRequest request)
    {
        // IsBusy is set here but cleared only at the end of GetPersons.
        IsBusy = true;
        if (request is null)
        {
            request = new CustomerFindRequest();
        }

        TotalCount = service.GetAllPersonsCount(request);
        return (decimal)TotalCount;
    }

    bool justGroupPersons = true;
    private int totalPages;
    private int totalCount;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Reloads Groups on every navigation to this view.
        var loadedGroups = await this.service.GetPersonGroups();
        // Clearing after the await keeps the old groups visible until the new ones arrive.
        Groups.Clear();
        Groups.AddRange(loadedGroups);
    }

    internal IEnumerable GetPersons(int skip, int take)
    {
        IsBusy = true;
        CustomerFindRequest req;
        // The stored request is modified in place, so it keeps the last Skip and Take. Before any
        // Refresh, an unfiltered request is used. For example, skip 100 and take 50 ask for the
        // third page.
        if (this.request is not null)
        {
            req = this.request;
            req.Skip = skip;
            req.Take = take;
        }
        else
        {
            req = new CustomerFindRequest { Skip = skip, Take = take };
        }
        // RunSync blocks the calling thread until the service returns.
        var result = AsyncHelpers.RunSync(() => service.GetCustomersWithDetails(req));
        persons.Clear();
        persons.AddRange(result);
        this.NewDataRetrieved = true;
        IsBusy = false;
        return persons;
    }

    CustomerFindRequest request;
}
