/*
 * Backs a Prism dialog that creates or edits a marketer group and the person groups it covers. On
 * open it loads the person-type float groups as choices. If an "editedGroup" entry is passed, it
 * copies that group's name, UId and linked person groups; otherwise it fetches a new UId from the
 * sell service. Submit checks the selection and the name, then inserts or updates through the sell
 * service and closes with OK, returning the saved group under "group" or "editedGroup".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class AddMarketerGroupDViewModel : BindableBase, IDialogAware
    {
        private int uId;
        private string name;
        private string subject;
        private readonly ISharedFloatService floatService;
        private readonly ISellService sellService;
        private readonly IDialogService dialogService;
        /// <summary>
        /// Null while creating and set only in OnDialogOpened when editing; Submit branches on it.
        /// </summary>
        private TrMarketerGroups editedGroup;
        public int UId { get => uId; set => SetProperty(ref uId, value); }
        public string Name { get => name; set => SetProperty(ref name, value); }
        public string Subject { get => subject; set => SetProperty(ref subject, value); }
        public DelegateCommand SubmitCommand { get; set; }
        public ObservableCollection<FloatGroups> PersonGroups { get; set; } = new();
        /// <summary>
        /// Entries are stored as object for binding, but Submit casts each one to FloatGroups, so
        /// any other type throws.
        /// </summary>
        public ObservableCollection<object> SelectedPersonGroups { get; set; } = new();
        
        public AddMarketerGroupDViewModel(ISharedFloatService floatService, ISellService sellService, IDialogService dialogService)
        {
            this.floatService = floatService;
            this.sellService = sellService;
            this.dialogService = dialogService;
            SubmitCommand = new DelegateCommand(Submit);
        }

        private async void Submit()
        {
            // Here the person-group selection is checked before the name, the reverse of the
            // marketer dialog; each failure warns and keeps the dialog open.
            if(SelectedPersonGroups is null or { Count: 0 })
            {
                dialogService.ShowMessageDialog("هشدار","گروه اشخاص برای این گروه بازاریاب انتخاب نشده است");
                return;
            }

            if (string.IsNullOrEmpty(Name))
            {
                dialogService.ShowMessageDialog("هشدار","نام گروه تعیین نشده است");
                return;
            }
            if (editedGroup is null)
            {
                // Each link holds the chosen FloatGroups object itself as PersonGroup, rather than
                // only an Id.
                var newGroup = new TrMarketerGroups
                {
                    Name = Name,
                    UId = UId,
                    MarketerGroupPersonGroups = SelectedPersonGroups.Cast<FloatGroups>().Select(a => new TrMarketerGroupPersonGroups
                    {
                        PersonGroup = a
                    }).ToList()
                };
                
                newGroup = await sellService.InsertMarketerGroup(newGroup);
                var param = new DialogParameters
                {
                    { "group", newGroup }
                };
                RequestClose.Invoke(new DialogResult(ButtonResult.OK, param));
            }
            else
            {
                // The edit replaces the name and the whole link list; UId keeps the value loaded
                // in OnDialogOpened.
                editedGroup.MarketerGroupPersonGroups = SelectedPersonGroups.Cast<FloatGroups>().Select(a => new TrMarketerGroupPersonGroups
                {
                    PersonGroup = a
                }).ToList();
                editedGroup.Name = Name;

               
                editedGroup = await sellService.UpdateMarketerGroup(editedGroup);
                var param = new DialogParameters
                {
                    {"editedGroup", editedGroup}
                };
                RequestClose.Invoke(new DialogResult(ButtonResult.OK, param));
            }
        }

        public string Title => "تعریف گروه بازاریاب";
        #region IDialogAware members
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
            // The choices are only Person-type float groups, and they are appended to the
            // collection each time the dialog opens.
            PersonGroups.AddRange(floatService.GetFloatGroups(FloatTypes.Person));
            if (parameters.ContainsKey("editedGroup"))
            {
                Subject = "ویرایش گروه بازاریاب";
                editedGroup = parameters.GetValue<TrMarketerGroups>("editedGroup");
                Name = editedGroup.Name;
                UId = editedGroup.UId;
                // The pre-selection uses each existing link's PersonGroup, so the passed group
                // needs those loaded.
                SelectedPersonGroups.AddRange(editedGroup.MarketerGroupPersonGroups.Select(a => a.PersonGroup));
            }
            else
            {
                Subject = "افزودن گروه بازاریاب";
                // The UId is awaited, so it fills in after the dialog appears.
                UId = await sellService.GetLatestMarketerGroupUId();
            }
        }

        #endregion
    }
}
