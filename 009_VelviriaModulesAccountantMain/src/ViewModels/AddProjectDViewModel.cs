/*
 * Backs a Prism dialog that creates a project float item, or renames an existing one, and sets the
 * float groups it belongs to. OnDialogOpened takes the available groups and existing projects from
 * the dialog parameters. In edit mode it loads the passed project; otherwise it proposes the next
 * UId from the repository. Name's setter warns when a new project reuses an existing name, and
 * Submit validates, saves through the repository and closes with ButtonResult.Yes, returning the
 * saved project under "project".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class AddProjectDViewModel: BindableBase,IDialogAware
{
    /// <summary>
    /// Set from the "projects" parameter when the dialog opens. Name's setter reads it, so Name
    /// must not be set before OnDialogOpened runs.
    /// </summary>
    private IEnumerable<FloatProjects> projects;
    private readonly IAccountRepository accountRepository;
    private FloatProjects editedProject;
    private string name;
    private int uId;
    private string status;
    private string subject;

    public string Subject
    {
        get => subject;
        set => SetProperty(ref subject, value);
    }

    public string Status
    {
        get => status;
        set => SetProperty(ref status, value);
    }

    public bool IsEdited { get; set; }

    public int UId
    {
        get => uId;
        set => SetProperty(ref uId, value);
    }

    public string Name
    {
        get => name;
        set
        {
            SetProperty(ref name, value);
            // Exact string match against existing project names, checked only while creating. The
            // warning does not block saving, because Submit clears Status and does not repeat this
            // check.
            if (projects.Any(a => a.FloatItem.Name == value)&&!IsEdited)
            {
                Status = "یک پروژه با این نام از قبل موجود است";
                return;
            }

            Status = null;
        }
    }

    public DelegateCommand SubmitCommand { get; set; }


    /// <summary>
    /// Bound to the multi-select list; Submit casts every entry to FloatGroups.
    /// </summary>
    public ObservableCollection<object> SelectedGroups { get; set; } = new ObservableCollection<object>();
    public ObservableCollection<FloatGroups> Groups { get; set; } = new ObservableCollection<FloatGroups>();

    public AddProjectDViewModel(IAccountRepository accountRepository)
    {
        SubmitCommand = new DelegateCommand(Submit);
        this.accountRepository = accountRepository;
    }

    private void Submit()
    {
        var floatGroups = SelectedGroups.Cast<FloatGroups>();
        Status = null;
        if (string.IsNullOrEmpty(Name))
        {
            Status = "نام شناور نمی تواند خالی باشد";
            return;
        }

        if (!floatGroups.Any())
        {
            Status = "شناور باید حداقل متعلق به یک گروه باشد";
            return;
        }

        FloatProjects resultProject;
        if (IsEdited)
        {
            // Edit mode changes the passed project in place and keeps its existing UId.
            editedProject.FloatItem.Name = Name;
            editedProject.FloatItem.ItemGroups =
                floatGroups.Select(a => new FloatItemGroups() {FloatGroupId = a.Id}).ToList();
            resultProject = accountRepository.EditProject(editedProject);
        }
        else
        {
            resultProject = new FloatProjects()
            {
                FloatItem = new FloatItems()
                {
                    Name = Name,
                    FloatType = FloatTypes.Project,
                    ItemGroups = floatGroups.Select(a => new FloatItemGroups() {FloatGroupId = a.Id}).ToList()
                },
                UId = UId
            };
            resultProject = accountRepository.InsertProject(resultProject);
        }
        RequestClose(new DialogResult(ButtonResult.Yes, new DialogParameters() {{"project", resultProject}}));
    }

    public string Title => "";
    public event Action<IDialogResult> RequestClose;
    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        var floatGroups = parameters.GetValue<IEnumerable<FloatGroups>>("groups");
        Groups.AddRange(floatGroups);
        projects=parameters.GetValue<IEnumerable<FloatProjects>>("projects");
        IsEdited = parameters.ContainsKey("isEdited");
        if (IsEdited)
        {
            Subject = "ویرایش پروژه";
            editedProject= parameters.GetValue<FloatProjects>("project");
            UId = editedProject.UId;
            Name= editedProject.FloatItem.Name;
        }
        else
        {
            // The latest UId may be null. A null plus one stays null, so the ?? falls back to 1;
            // for example, 41 gives 42 and no projects gives 1.
            var latestUId = accountRepository.GetLatestProjectUId();
            UId = latestUId + 1 ?? 1;
            Subject = "ثبت پروژه جدید";
        }
    }

}
