/*
 * A dialog view model that builds an accounting-review filter from person, project and cost-center
 * selections and publishes it. When the dialog opens, it loads the three kinds of groups. Choosing
 * a group rebuilds that group's item list locally, except for persons, which are fetched by a
 * search as PersonQuery changes. The filter command resolves the typed person name, collects the
 * selected ids, and builds a text summary. It then publishes both through the event aggregator as
 * a FilterAccReviewEvent.
 */
using Velviria.Models.Entities;
using Velviria.Modules.Accountant.Data.Events;
using Velviria.Modules.Accountant.Data.Models;
using Velviria.Modules.Accountant.Data.Models.Dto;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class FilterReviewDViewModel : BindableBase, IDialogAware
{
    #region Properties
    /// <summary>
    /// Person groups are loaded without their items, so Persons is filled only by the search and
    /// never from a chosen group.
    /// </summary>
    public ObservableCollection<FloatGroups> PersonGroups { get; set; } = new();
    public ObservableCollection<FloatItems> Persons { get; set; } = new();

    /// <summary>
    /// Cost-center and project groups carry their items, so their flat lists can be rebuilt without
    /// another repository call.
    /// </summary>
    public ObservableCollection<FloatGroupItem> CostCenterGroups { get; set; } = new();
    public ObservableCollection<FloatItems> CostCenters { get; set; } = new();
    public ObservableCollection<FloatGroupItem> ProjectGroups { get; set; } = new();
    public ObservableCollection<FloatItems> Projects { get; set; } = new();

    private bool isPersonPopupOpened;
    public bool IsPersonPopupOpened
    {
        get => isPersonPopupOpened;
        set { SetProperty(ref isPersonPopupOpened, value); }
    }

    /// <summary>
    /// برای اینکه بدونیم کی دستی متن را عوض کرده یا اینکه جابه جایی بین پاپ آپ اتفاق افتاده
    /// در این حالت نباید دوباره جستجو انجام شود
    /// </summary>
    public bool IsNavigatingSuggestions { get; set; } = false;

    private string? personQuery;
    private FloatItems? person;
    private FloatItems? costCenter;
    private FloatItems? project;

    public FloatItems? Person
    {
        get => person;
        set { SetProperty(ref person, value); }
    }

    public FloatItems? CostCenter
    {
        get => costCenter;
        set { SetProperty(ref costCenter, value); }
    }

    public FloatItems? Project
    {
        get => project;
        set { SetProperty(ref project, value); }
    }

    public string? PersonQuery
    {
        get => personQuery;
        set
        {
            // The old text is captured before SetProperty so a search starts only when the text
            // really changes and IsNavigatingSuggestions is false.
            var oldValue = new string(PersonQuery);
            SetProperty(ref personQuery, value);
            if (IsNavigatingSuggestions == false && value != oldValue)
                SearchPersonsAsync(personQuery!);
        }
    }

    public DelegateCommand FilterCommand { get; set; }
    #endregion


    public event Action<IDialogResult> RequestClose;

    private CancellationTokenSource? cancellationTokenSource;
    private readonly IAccountRepository accountRepository;
    private readonly IEventAggregator eventAggregator;
    private FloatGroups personGroup;
    public FloatGroups PersonGroup
    {
        get { return personGroup; }
        set
        {
            SetProperty(ref personGroup, value);
            // Clearing the query here also reaches the search with an empty string when the text
            // was not already empty, which cancels any pending search and empties Persons.
            Persons.Clear();
            Person = null;
            PersonQuery = string.Empty;
        }
    }
    private FloatGroupItem costCenterGroup;
    public FloatGroupItem CostCenterGroup
    {
        get { return costCenterGroup; }
        set
        {
            SetProperty(ref costCenterGroup, value);
            CostCenters.Clear();
            CostCenter = null;
            // A null group stands for all groups: the list is rebuilt from every group's items,
            // deduplicated by Id. For example, groups holding ids {1,2} and {2,3} give 1, 2, 3.
            if (value != null)
            { CostCenters.AddRange(value.FloatItems); }
            else
                CostCenters.AddRange(CostCenterGroups.SelectMany(a => a.FloatItems).DistinctBy(a => a.Id));
        }
    }

    private FloatGroupItem projectGroup;

    public FloatGroupItem ProjectGroup
    {
        get { return projectGroup; }
        set
        {
            SetProperty(ref projectGroup, value);
            Projects.Clear();
            Project = null;
            if (value != null)
            { Projects.AddRange(value.FloatItems); }
            else
                Projects.AddRange(ProjectGroups.SelectMany(a => a.FloatItems).DistinctBy(a => a.Id));
        }
    }

    public FilterReviewDViewModel(IAccountRepository accountRepository, IEventAggregator eventAggregator)
    {


        this.accountRepository = accountRepository;
        this.eventAggregator = eventAggregator;
        FilterCommand = new DelegateCommand(Filter);
    }

    private void Filter()
    {

        // Person is re-resolved from the typed text by exact name match against the current
        // suggestions, so text matching no suggestion leaves PersonId null.
        Person = Persons.FirstOrDefault(a => a.Name == PersonQuery);


        // Cost-center and project group ids come from the wrapped FloatGroup, while the person
        // group is itself a FloatGroups.
        AccEventItem data = new AccEventItem()
        {
            PersonGroupId = PersonGroup?.Id,
            PersonId = Person?.Id,
            CostCenterGroupId = CostCenterGroup?.FloatGroup.Id,
            CostCenterId = CostCenter?.Id,
            ProjectGroupId = ProjectGroup?.FloatGroup.Id,
            ProjectId = Project?.Id
        };

        // The summary lists each non-null selection in a fixed order: person group, person,
        // project group, project, cost-center group, cost center. Entries are joined with no
        // separator other than each leading dash.
        StringBuilder sb = new StringBuilder();

        if (PersonGroup != null)
        {
            sb.Append($"- گروه اشخاص : {PersonGroup.Name}");
        }

        if (Person != null)
        {
            sb.Append($"- شخص : {Person.Name}");
        }

        if (ProjectGroup != null)
        {
            sb.Append($"- گروه پروژه: {ProjectGroup.FloatGroup.Name}");
        }

        if (Project != null)
        {
            sb.Append($"- پروژه : {Project.Name}");
        }

        if (CostCenterGroup != null)
        {
            sb.Append($"- گروه مرکز هزینه: {CostCenterGroup.FloatGroup.Name}");
        }

        if (CostCenter != null)
        {
            sb.Append($"- مرکز هزینه : {CostCenter.Name}");
        }

        data.Floats = sb.ToString();


        // Only the event is raised here; RequestClose is not invoked, so the dialog stays open
        // after filtering.
        eventAggregator.GetEvent<FilterAccReviewEvent>().Publish(data);
    }


    public string Title => "";

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {

    }
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        // Person groups are read synchronously without items. Project and cost-center groups are
        // awaited with their items, and then the flat lists are filled the same way the group
        // setters do for a null group.
        PersonGroups.AddRange(accountRepository.GetFloatGroups(Velviria.Models.Enums.Entities.FloatTypes.Person));
        ProjectGroups.AddRange(await accountRepository.GetFloatGroupWithItems(Velviria.Models.Enums.Entities.FloatTypes.Project));
        CostCenterGroups.AddRange(await accountRepository.GetFloatGroupWithItems(Velviria.Models.Enums.Entities.FloatTypes.CostCenter));
        Projects.AddRange(ProjectGroups.SelectMany(a => a.FloatItems).DistinctBy(a => a.Id));

        CostCenters.AddRange(CostCenterGroups.SelectMany(a => a.FloatItems).DistinctBy(a => a.Id));
    }

    /// <summary>
    /// متد جستجوی اشخاص
    /// </summary>
    private async Task SearchPersonsAsync(string query)
    {
        // The previous search's token is cancelled before a new source is created, so its
        // GetFloats call receives the cancellation.
        IsPersonPopupOpened = false;
        cancellationTokenSource?.Cancel();
        cancellationTokenSource = new CancellationTokenSource();

        if (string.IsNullOrEmpty(query))
        {
            Persons.Clear();
            return;
        }

        // Text from the first dash onward is dropped and the rest trimmed, e.g. "North - 12"
        // searches for "North".
        query = query.IndexOf('-') >= 0 ? query.Substring(0, query.IndexOf('-')).Trim() : query;

        var items = await accountRepository.GetFloats(Velviria.Models.Enums.Entities.FloatTypes.Person, PersonGroup?.Id, query, cancellationTokenSource.Token);

        // The bound collection and popup flag are updated through the UI dispatcher after the
        // awaited repository call.
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            Persons.Clear();
            foreach (var item in items)
            {
                Persons.Add(item);
            }
            // The popup opens only for two or more matches; a single match fills the list without
            // opening it.
            if (Persons.Count > 1)
            { IsPersonPopupOpened = true; }

        });
    }
}
