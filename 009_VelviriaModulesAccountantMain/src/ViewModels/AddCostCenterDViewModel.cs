/*
 * Backs a dialog that creates or edits a cost-center float item. OnDialogOpened must run first. It
 * loads the selectable groups and the existing cost centers used by the Name setter's duplicate
 * check. It also picks edit or create mode from the parameters. Submit validates the name and the
 * group selection, saves through the repository, and closes the dialog with Yes. The saved entity
 * is returned under "costCenter".
 */
using Velviria.Models.Entities;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Repository.Contract;

using Prism.Commands;
using Prism.Services.Dialogs;

using System.Collections.ObjectModel;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class AddCostCenterDViewModel : ViewModelBase, IDialogAware
{
    /// <summary>
    /// Assigned in OnDialogOpened before Name is first set there, so the Name setter can read it.
    /// </summary>
    private IEnumerable<FloatCostCenters>? costCenters;
    private readonly IAccountRepository accountRepository;
    private FloatCostCenters? editedCostCenter;
    private string? name;
    private int uId;
    private string? status;
    private string? subject;

    public string? Subject { get => subject; set => SetProperty(ref subject, value); }
    public string? Status { get => status; set => SetProperty(ref status, value); }
    /// <summary>
    /// True whenever the "isEdited" key is present in the dialog parameters, whatever its value.
    /// </summary>
    public bool IsEdited { get; set; }

    public int UId
    {
        get { return uId; }
        set { SetProperty(ref uId, value); }
    }

    public string? Name
    {
        get { return name; }
        set 
        { 
            SetProperty(ref name, value);
            // In edit mode the check is skipped, so the item's own name raises no message. Only
            // Status is set, and the name is stored either way.
            if (costCenters!.Any(a => a.FloatItem!.Name == value) && !IsEdited)
            {
                Status = "یک مرکز هزینه با این نام از قبل موجود است";
                return;
            }
            Status = null;
        }
    }
    
    public DelegateCommand SubmitCommand { get; set; }

    /// <summary>
    /// Submit casts each entry to FloatGroups, so any other type throws InvalidCastException when
    /// the selection is enumerated.
    /// </summary>
    public ObservableCollection<object> SelectedGroups { get; set; } = new();
    public ObservableCollection<FloatGroups> Groups { get; set; } = new();

    public AddCostCenterDViewModel(IAccountRepository accountRepository)
    {
        SubmitCommand = new(Submit);
        this.accountRepository = accountRepository;
    }

    private void Submit()
    {
        // Cast is lazy and is enumerated both by Any and by the Select that builds the group
        // links.
        var selecteds = SelectedGroups.Cast<FloatGroups>();
        Status = null;
        if (string.IsNullOrEmpty(Name))
        {
            Status = "نام شناور نمی تواند خالی باشد";
            return;
        }
        if (!selecteds.Any()) 
        {
            Status = "شناور باید حداقل متعلق به یک گروه باشد";
            return;
        }
        FloatCostCenters costCenter;
        if (IsEdited)
        {
            // The whole ItemGroups list is replaced with new links that carry only group ids.
            editedCostCenter!.FloatItem!.Name = Name;
            editedCostCenter.FloatItem.ItemGroups =
                selecteds.Select(a => new FloatItemGroups { FloatGroupId = a.Id }).ToList();
            // The entity the repository returns, not the local one, is passed back to the caller.
            costCenter = accountRepository.EditCostCenter(editedCostCenter);
        }
        else
        {
            costCenter = new ()
            {
                FloatItem = new()
                {
                    Name = Name,
                    FloatType = FloatTypes.costCenter,
                    ItemGroups = selecteds.Select(a => new FloatItemGroups
                    {
                        FloatGroupId = a.Id
                    }).ToList()
                },
                UId = UId,
            };
            costCenter = accountRepository.InsertCostCenter(costCenter);
        }
        DialogParameters parameters = new ()
        {
            { "costCenter" , costCenter }
        };
        RequestClose.Invoke(new DialogResult(ButtonResult.Yes, parameters));
    }

    public override bool IsRepeat => true;

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        var groups = parameters.GetValue<IEnumerable<FloatGroups>>("groups");
        Groups.AddRange(groups);
        costCenters = parameters.GetValue<IEnumerable<FloatCostCenters>>("costCenters");
        // Edit mode also expects a "costCenter" entry, which supplies the UId and name shown in
        // the dialog.
        IsEdited = parameters.ContainsKey("isEdited");
        if (IsEdited)
        {
            Subject = "ویرایش مرکز هزینه";
            editedCostCenter = parameters.GetValue<FloatCostCenters>("costCenter");
            UId = editedCostCenter.UId;
            Name = editedCostCenter.FloatItem!.Name;
            return;
        }
        // The next number is the latest plus one. If the repository returns null, the sum stays
        // null and the fallback gives 1. For example, a latest of 7 gives 8, and none gives 1.
        UId = (accountRepository.GetLatestCostCenterUId() + 1) ?? 1;
        Subject = "ثبت مرکز هزینه جدید";
    }

    public event Action<IDialogResult>? RequestClose;
}
