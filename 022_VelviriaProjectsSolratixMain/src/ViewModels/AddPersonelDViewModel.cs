/*
 * View model for a dialog that adds a new personnel record or edits an existing one, with a unit,
 * a position, a permission group and per-area permission checkboxes. When the dialog opens, it
 * checks for super-admin rights, loads the permission groups and positions, and builds four
 * checkbox lists from the permission enum. If a personnel record is passed in, it fills the form
 * from that record. Choosing a unit or a permission group refreshes the dependent lists through
 * the PropertyChanged handler. Submit validates the input, combines the ticked checkboxes into one
 * flags value, inserts or updates the record and closes the dialog with the saved record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    internal class AddPersonelDViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Every AkPermissions member, filled in OnDialogOpened before the checkbox lists are built
        /// from it.
        /// </summary>
        private List<AkPermissions> enumList;
        /// <summary>
        /// Set only when the opening parameters contain a record under the "personel" key, and it
        /// makes Submit update that record instead of inserting a new one.
        /// </summary>
        private bool isEdit;
        private readonly ISolratixRepo repo;
        private readonly IDialogService dialogService;
        /// <summary>
        /// Every AkUnits value, which the constructor turns into the Units choices.
        /// </summary>
        readonly List<AkUnits> unitList = [.. Enum.GetValues(typeof(AkUnits)).Cast<AkUnits>()];

        public bool IsManager { get => isManager; set => SetProperty(ref isManager, value); }
        public PermissionGroupDto PermissionGroup
        {
            get => permissionGroup; set => SetProperty(ref permissionGroup, value);
        }

        public UnitModel Unit
        {
            get => unit; set => SetProperty(ref unit, value);
        }

        public int UId
        {
            get => uId; set => SetProperty(ref uId, value);
        }
        public string Name
        {
            get => name; set => SetProperty(ref name, value);
        }

        /// <summary>
        /// Kept as a number, and Submit rejects zero or negative values as missing input.
        /// </summary>
        public int Password
        {
            get => password; set => SetProperty(ref password, value);
        }
        public string Position
        {
            get => position; set => SetProperty(ref position, value);
        }

        /// <summary>
        /// One entry per AkUnits value, pairing its description with the value so the UI can show a
        /// readable label.
        /// </summary>
        public List<UnitModel> Units { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        readonly List<PermissionModel> permissions = [];
        public ObservableCollection<PermissionGroupDto> PermissionGroups { get; set; } = [];

        public ObservableCollection<PermissionModel> VisitPermissions { get; set; } = [];
        public ObservableCollection<PermissionModel> SurgeryPermissions { get; set; } = [];
        public ObservableCollection<PermissionModel> PostupPermissions { get; set; } = [];
        public ObservableCollection<PermissionModel> SkinPermissions { get; set; } = [];
        public ObservableCollection<AkPositions> Positions { get; set; } = [];
        private bool isManager;
        private int uId;
        private int password;
        private string name;
        private string position;
        private UnitModel unit;
        private PermissionGroupDto permissionGroup;
        /// <summary>
        /// The record passed in for editing, which Submit changes in place before sending it to the
        /// repository.
        /// </summary>
        private AkPersonels editedPersonel;
        /// <summary>
        /// Stays null until OnDialogOpened loads it, and the Unit handler filters it, so Unit
        /// should not change before loading finishes.
        /// </summary>
        List<AkPositions> allPositions;

        public AddPersonelDViewModel(ISolratixRepo repo, IDialogService dialogService)
        {
            Units =
                unitList.Select(a => new UnitModel(a.GetDescription(), a))
                .ToList();
            this.repo = repo;
            this.dialogService = dialogService;
            SubmitCommand = new DelegateCommand(Submit);
            // The view model listens to its own property changes so that setting Unit or
            // PermissionGroup, from the UI or from code, refreshes the dependent lists.
            PropertyChanged += AddPersonelDViewModel_PropertyChanged;
        }

        private void AddPersonelDViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Picking a group overwrites every checkbox with that group's flags, so any manual
            // ticks made before are lost.
            if (e.PropertyName == nameof(PermissionGroup) && PermissionGroup != null)
            {
                VisitPermissions.ForEach(a =>
                {
                    a.IsSelected = PermissionGroup.PermissionGroup.Permissions.HasFlag(a.Value);
                });

                SurgeryPermissions.ForEach(a =>
                {
                    a.IsSelected = PermissionGroup.PermissionGroup.Permissions.HasFlag(a.Value);
                });

                PostupPermissions.ForEach(a =>
                {
                    a.IsSelected = PermissionGroup.PermissionGroup.Permissions.HasFlag(a.Value);
                });

                SkinPermissions.ForEach(a =>
                {
                    a.IsSelected = PermissionGroup.PermissionGroup.Permissions.HasFlag(a.Value);
                });

                // Refresh is called after setting IsSelected so the bound views pick up the
                // changed items.
                VisitPermissions.Refresh();
                SurgeryPermissions.Refresh();
                PostupPermissions.Refresh();
                SkinPermissions.Refresh();
            }

            if (e.PropertyName == nameof(Unit) && Unit != null)
            {
                // Positions is rebuilt from allPositions with only the positions of the chosen
                // unit.
                Positions.Clear();
                Positions.AddRange(allPositions.Where(a => a.Unit == Unit.Unit));
            }
        }

        private async void Submit()
        {
            // Every field must be set, and Password must be positive, or a message dialog is shown
            // and nothing is saved.
            if (string.IsNullOrEmpty(Name)
                || Unit == null
                || Position == null
                || PermissionGroup == null
                || Password <= 0
                )
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات خواسته شده را وارد کنید");
                return;
            }

            // Position is free text, so it is looked up by unit and name, and a missing one is
            // created below.
            var position = await repo.GetPosition(Unit.Unit, Position);
            // Only members that fall into one of the four prefix lists can be selected, so no
            // other flags are carried into the saved value.
            List<AkPermissions> enums = [.. VisitPermissions.Where(a => a.IsSelected)
                .Union(SurgeryPermissions.Where(a => a.IsSelected))
                .Union(PostupPermissions.Where(a => a.IsSelected))
                .Union(SkinPermissions.Where(a => a.IsSelected))
                .Select(a => a.Value)];
            // Combines the selected flags with OR, starting from zero. For example, selected
            // values 1 and 4 give 5, and selecting nothing gives 0.
            var flaggedEnumValue =
                enums.Aggregate(
                    (AkPermissions)Enum.ToObject(typeof(AkPermissions), 0),
                    (current, next) => current | next
                    );
            if (position == null)
            {
                position = await repo.InsertPosition(Unit.Unit, Position);
                // Adds the new position to the cached list so the Unit filter offers it without
                // reloading.
                allPositions.Add(position);
            }

            AkPersonels personel;
            // When editing, UId is kept as loaded and only the editable fields are copied onto the
            // existing entity.
            if (isEdit)
            {
                editedPersonel.PermissionGroupId = PermissionGroup.PermissionGroup.Id;
                editedPersonel.PositionId = position.Id;
                editedPersonel.User.Name = Name;
                editedPersonel.User.Password = Password;
                editedPersonel.Permissions = flaggedEnumValue;
                editedPersonel.IsManager = IsManager;
                personel = await repo.UpdatePersonel(editedPersonel);
            }
            else
            {
                personel = new AkPersonels
                {
                    PermissionGroupId = PermissionGroup.PermissionGroup.Id,
                    PositionId = position.Id,
                    UId = UId,
                    User = new MainUsers
                    {
                        Name = Name,
                        Password = Password
                    },
                    Permissions = flaggedEnumValue,
                    IsManager = IsManager
                };
                personel = await repo.InsertPersonel(personel);
            }

            DialogParameters param = new()
            {
                { "personel", personel }
            };
            // Returns the saved record, as given back by the repository, to the dialog's caller
            // under the same "personel" key used for editing.
            RequestClose.Invoke(new DialogResult(ButtonResult.OK, param));
        }

        /// <summary>
        /// Value equality lets the edit path find the matching entry in Units by comparing its Unit
        /// field.
        /// </summary>
        public record UnitModel(string Name, AkUnits Unit);
        #region IDialogAware
        public string Title => "افزودن/ویرایش پرسنل";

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
            // The close is queued on the dispatcher rather than raised directly, so it runs after
            // the dialog has finished opening.
            if (!ConstValues.User.IsSuperAdmin)
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                await Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
                });
                return;
            }

            enumList = Enum.GetValues(typeof(AkPermissions)).Cast<AkPermissions>().ToList();
            PermissionGroups.AddRange(await repo.GetPermissionGroups());
            permissions.AddRange(enumList.Select(a => new PermissionModel() { IsSelected = false, Name = a.GetDescription(), Value = a }));
            // Checkbox lists are grouped by the enum member's name prefix, and PermissionModel
            // instances are shared between permissions and these lists.
            VisitPermissions.AddRange(permissions.Where(a => a.Value.ToString().StartsWith("Visit")));
            SurgeryPermissions.AddRange(permissions.Where(a => a.Value.ToString().StartsWith("Surgery")));
            PostupPermissions.AddRange(permissions.Where(a => a.Value.ToString().StartsWith("Postup")));
            SkinPermissions.AddRange(permissions.Where(a => a.Value.ToString().StartsWith("Skin")));

            // Must be loaded before Unit is set below, because setting Unit runs the handler that
            // filters allPositions.
            allPositions = await repo.GetPositions();
            if (parameters.ContainsKey("personel"))
            {
                isEdit = true;
                editedPersonel = parameters.GetValue<AkPersonels>("personel");
                UId = editedPersonel.UId;
                Name = editedPersonel.User.Name;
                Password = editedPersonel.User.Password;
                Position = editedPersonel.Position.Name;
                // Setting Unit fills Positions through the PropertyChanged handler, and Position
                // already holds the record's name.
                Unit = Units.FirstOrDefault(a => a.Unit == editedPersonel.Position.Unit);
                IsManager = editedPersonel.IsManager;
                // Setting PermissionGroup first ticks the group's flags, and the loops that follow
                // then replace them with the record's own saved permissions. Reversing this order
                // would show the group defaults instead.
                PermissionGroup = PermissionGroups.FirstOrDefault(a => a.PermissionGroup.Id == editedPersonel.PermissionGroupId);
                VisitPermissions.ForEach(a =>
                {
                    a.IsSelected = editedPersonel.Permissions.HasFlag(a.Value);
                });

                SurgeryPermissions.ForEach(a =>
                {
                    a.IsSelected = editedPersonel.Permissions.HasFlag(a.Value);
                });

                PostupPermissions.ForEach(a =>
                {
                    a.IsSelected = editedPersonel.Permissions.HasFlag(a.Value);
                });

                SkinPermissions.ForEach(a =>
                {
                    a.IsSelected = editedPersonel.Permissions.HasFlag(a.Value);
                });

                VisitPermissions.Refresh();
                SurgeryPermissions.Refresh();
                PostupPermissions.Refresh();
                SkinPermissions.Refresh();
            }
            else
            {
                // For a new record, UId is taken as is from the repository and is not changed by
                // this code.
                UId = await repo.GetLatestPersonelUId();
            }

        }
        #endregion
    }
}
