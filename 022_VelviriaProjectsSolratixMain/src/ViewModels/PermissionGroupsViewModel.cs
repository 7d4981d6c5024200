/*
 * Manages permission groups. On first navigation it loads the stored groups and builds one
 * selectable model per AkPermissions value, sorted into four category lists. EditGroup copies the
 * selected group's flags into those models and keeps a snapshot. Submit ORs the ticked flags into
 * one value, then inserts a new group or updates the snapshot's group. Cancel and Submit both
 * return the form to the new-group state.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Projects.Solratix.Main.ViewModels;
internal class PermissionGroupsViewModel : ViewModelBase, INavigationAware
{
    /// <summary>
    /// Every value of AkPermissions, filled once in OnNavigatedTo.
    /// </summary>
    private List<AkPermissions> enumList;

    private string groupName;

    private readonly ISolratixRepo repo;
    private readonly IDialogService dialogService;
    private readonly IEventAggregator eventAggregator;

    private bool isEdit;

    /// <summary>
    /// The group selected in the list; RemoveGroup and EditGroup act on it and report an error when
    /// it is null.
    /// </summary>
    private PermissionGroupDto group;

    public PermissionGroupDto Group
    {
        get { return group; }
        set { SetProperty(ref group, value); }
    }

    /// <summary>
    /// Chooses the update path of Submit instead of insert; only EditGroup sets it, and Cancel and
    /// Submit clear it.
    /// </summary>
    public bool IsEdit
    {
        get { return isEdit; }
        set { SetProperty(ref isEdit, value); }
    }

    public ObservableCollection<PermissionGroupDto> Groups { get; set; } = new ObservableCollection<PermissionGroupDto>();
    /// <summary>
    /// The four category lists share PermissionModel instances with the permissions list. An enum
    /// value whose name starts with none of the four prefixes is in none of them and can never be
    /// ticked.
    /// </summary>
    public ObservableCollection<PermissionModel> VisitPermissions { get; set; } = new ObservableCollection<PermissionModel> ();
    public ObservableCollection<PermissionModel> SurgeryPermissions { get; set; } = new ObservableCollection<PermissionModel>();
    public ObservableCollection<PermissionModel> PostupPermissions { get; set; } = new ObservableCollection<PermissionModel>();
    public ObservableCollection<PermissionModel> SkinPermissions { get; set; } = new ObservableCollection<PermissionModel>();
    public string GroupName
    {
        get { return groupName; }
        set { SetProperty(ref groupName, value); }
    }

    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand EditGroupCommand { get; set; }
    public DelegateCommand CancelCommand { get; set; }
    public DelegateCommand RemoveGroupCommand { get; set; }

    List<PermissionModel> permissions = new List<PermissionModel>();

    /// <summary>
    /// Deep copy of the group taken when editing began; Submit uses its Id to find the group to
    /// update.
    /// </summary>
    PermissionGroupDto editedGroup;

    string subject = "تعریف گروه جدید";
    public string Subject
    {
        get { return subject; }
        set { SetProperty(ref subject, value); }
    }

    public PermissionGroupsViewModel(ISolratixRepo repo, IDialogService dialogService, IEventAggregator eventAggregator)
    {
        this.repo = repo;
        this.dialogService = dialogService;
        this.eventAggregator = eventAggregator;

        SubmitCommand = new DelegateCommand(Submit);
        CancelCommand = new DelegateCommand(Cancel);
        EditGroupCommand = new DelegateCommand(EditGroup);
        RemoveGroupCommand = new DelegateCommand(RemoveGroup);

        Title = "مدیریت دسترسی ها";
    }

    /// <summary>
    /// Refuses when nothing is selected or the group is already assigned to staff, otherwise asks
    /// Yes/No. The callback reads Group when the answer arrives, then deletes it from the
    /// repository before removing it from the list.
    /// </summary>
    private async void RemoveGroup()
    {
        if (Group == null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ گروهی انتخاب نشده است");
            return;
        }

        if (await repo.HasAnyPermissionGroup(Group.PermissionGroup.Id))
        {
            dialogService.ShowMessageDialog("هشدار", "امکان حذف گروه هایی که قبلا به پرسنل اختصاص یافته اند وجود ندارد");
            return;
        }

        dialogService.ShowMessageDialog("هشدار", "آیا از حذف این گروه دسترسی اطمینان دارید؟", MessageDialogType.YesNo, async r =>
        {
            if (r.Result == Prism.Services.Dialogs.ButtonResult.Yes)
            {
                await repo.RemovePermissionGroup(Group.PermissionGroup);
                Groups.Remove(Group);
            }
        }
        );
    }

    private void Cancel()
    {
        GroupName = null;
        VisitPermissions.ForEach(a => a.IsSelected = false);
        SurgeryPermissions.ForEach(a => a.IsSelected = false);
        PostupPermissions.ForEach(a => a.IsSelected = false);
        SkinPermissions.ForEach(a => a.IsSelected = false);
        Subject = "تعریف گروه جدید";
        IsEdit = false;
    }

    private void EditGroup()
    {
        if (Group == null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ گروهی انتخاب نشده است");
            return;
        }

        // A model is ticked when any entry of the group's Permissions has the same Value; all
        // others are unticked, so no choice from an earlier edit carries over.
        VisitPermissions.ForEach(a => a.IsSelected = Group.Permissions.Any(x => x.Value == a.Value));
        SurgeryPermissions.ForEach(a => a.IsSelected = Group.Permissions.Any(x => x.Value == a.Value));
        PostupPermissions.ForEach(a => a.IsSelected = Group.Permissions.Any(x => x.Value == a.Value));
        SkinPermissions.ForEach(a => a.IsSelected = Group.Permissions.Any(x => x.Value == a.Value));

        VisitPermissions.Refresh();
        SurgeryPermissions.Refresh();
        PostupPermissions.Refresh();
        SkinPermissions.Refresh();

        GroupName = Group.PermissionGroup.Name;

        // Taken after the form is filled so Submit still knows the edited group even if the
        // selection changes meanwhile.
        editedGroup = Group.DeepClone();

        Subject = "ویرایش گروه دسترسی";

        IsEdit = true;
    }
    private async void Submit()
    {
        // Only an empty name is rejected; submitting with nothing ticked is allowed and stores a
        // value of 0.
        if (string.IsNullOrEmpty(GroupName))
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات مورد نظر را وارد کنید");
            return;
        }

        // Union drops duplicate model instances, and Aggregate ORs the flags starting from 0, so
        // an empty selection yields 0. For example, ticking flags of 1 and 4 gives 0|1 = 1, then
        // 1|4 = 5. Unboxing through object to long requires AkPermissions to have long as its
        // underlying type.
        var val = VisitPermissions.Where(a => a.IsSelected)
            .Union(SurgeryPermissions.Where(a => a.IsSelected))
            .Union(PostupPermissions.Where(a => a.IsSelected))
            .Union(SkinPermissions.Where(a => a.IsSelected))
            .Select(a => a.Value)
            .ToList()
            .Aggregate((AkPermissions)Enum.ToObject(typeof(AkPermissions), 0), (current, next) => (AkPermissions)((long)(object)current | (long)(object)next));

        if (!IsEdit)
        {
            var permissionGroup = new AkPermissionGroups
            {
                Permissions = val,
                Name = GroupName
            };

            // The entity returned by the repository replaces the local one, so the list holds what
            // was stored.
            permissionGroup = await repo.InsertPermissionGroup(permissionGroup);

            Groups.Add(new PermissionGroupDto
            {
                PermissionGroup = permissionGroup
            });
        }
        else
        {
            // The change is made on the listed group with the Id of the copy taken when editing
            // began, so a later change of selection does not redirect it to another group.
            var target = Groups.FirstOrDefault(a => a.PermissionGroup.Id == editedGroup.PermissionGroup.Id) ?? editedGroup;
            // If no listed group has the snapshot's Id, the snapshot itself is updated but is not
            // added to Groups.
            target.PermissionGroup.Permissions = val;
            target.PermissionGroup.Name = GroupName;

            // The stored entity returned by the update replaces the one held by the list item.
            target.PermissionGroup = await repo.UpdatePermissionGroup(target.PermissionGroup);

            Groups.Refresh();
        }

        // Both paths end by clearing the name and all ticks, refreshing the lists and leaving edit
        // mode.
        GroupName = null;
        VisitPermissions.ForEach(a => a.IsSelected = false);
        SurgeryPermissions.ForEach(a => a.IsSelected = false);
        PostupPermissions.ForEach(a => a.IsSelected = false);
        SkinPermissions.ForEach(a => a.IsSelected = false);

        VisitPermissions.Refresh();
        SurgeryPermissions.Refresh();
        PostupPermissions.Refresh();
        SkinPermissions.Refresh();

        Subject = "تعریف گروه جدید";

        IsEdit = false;
    }

    public override bool IsRepeat => false;

    /// <summary>
    /// Returning true lets Prism reuse this same instance whenever the view is navigated to again.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Guards against loading twice, which would duplicate groups and permission models. It is set
    /// only at the end, so a refused or failed load runs again on the next navigation.
    /// </summary>
    bool isLoaded = false;
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (isLoaded)
            return;

        // A user who is not a super admin gets a warning, and the tab named by the published
        // string is closed before anything is loaded.
        if (!ConstValues.User.IsSuperAdmin)
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
            eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("PermissionGroupsView");
            return;
        }

        var permission = await repo.GetPermissionGroups();

        Groups.AddRange(permission);

        enumList = Enum.GetValues(typeof(AkPermissions)).Cast<AkPermissions>().ToList();
        permissions.AddRange(enumList.Select(a => new PermissionModel
        {
            Name = a.GetDescription(),
            IsSelected = false,
            Value = a
        }));

        // Categories are chosen by the start of the enum member's name, not by its description
        // text.
        VisitPermissions.AddRange(permissions.Where(a => a.Value.ToString().StartsWith("Visit")));
        SurgeryPermissions.AddRange(permissions.Where(a => a.Value.ToString().StartsWith("Surgery")));
        PostupPermissions.AddRange(permissions.Where(a => a.Value.ToString().StartsWith("Postup")));
        SkinPermissions.AddRange(permissions.Where(a => a.Value.ToString().StartsWith("Skin")));

        isLoaded = true;
    }
}
