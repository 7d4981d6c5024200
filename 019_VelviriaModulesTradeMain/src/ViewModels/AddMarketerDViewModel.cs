/*
 * Backs a Prism dialog that creates a new marketer or edits an existing one. The caller passes a
 * "marketerGroups" list and, when editing, an "editedMarketer" entry; OnDialogOpened fills the
 * bound fields from these, or asks the sell service for a UId when creating. SubmitCommand runs
 * Submit, which validates the input, inserts or updates the marketer through the sell service, and
 * closes with OK, returning the saved marketer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class AddMarketerDViewModel : BindableBase, IDialogAware
    {
        private int uId;
        private string name;
        private string phone;
        private string address;
        private string subject;
        private readonly ISellService sellService;
        private readonly IDialogService dialogService;
        /// <summary>
        /// Null while creating and set only in OnDialogOpened when editing; Submit uses this null
        /// check to choose between insert and update.
        /// </summary>
        private TrMarketers editedMarketer;
        public int UId { get => uId; set => SetProperty(ref uId, value); }
        public string Name { get => name; set => SetProperty(ref name, value); }
        public string Phone { get => phone; set => SetProperty(ref phone, value); }
        public string Address { get => address; set => SetProperty(ref address, value); }
        public string Subject { get => subject; set => SetProperty(ref subject, value); }
        public DelegateCommand SubmitCommand { get; set; }
        public ObservableCollection<TrMarketerGroups> MarketerGroups { get; set; } = new();
        /// <summary>
        /// Typed as object so a multi-select control can bind to it, but Submit casts every entry
        /// back to TrMarketerGroups, so any other type here throws InvalidCastException.
        /// </summary>
        public ObservableCollection<object> SelectedMarketerGroups{ get; set; } = new();


        public AddMarketerDViewModel(IDialogService dialogService, ISellService sellService)
        {
            this.dialogService = dialogService;
            this.sellService = sellService;
            SubmitCommand = new DelegateCommand(Submit);
        }

        /// <summary>
        /// Validation stops at the first failure, shows a warning, and leaves the dialog open; the
        /// name is checked before the group selection.
        /// </summary>
        private async void Submit()
        {
            if (string.IsNullOrEmpty(Name))
            {
                dialogService.ShowMessageDialog("هشدار","نام بازاریاب انتخاب نشده است");
                return;
            }
            if(SelectedMarketerGroups is null or { Count: 0 })
            {
                dialogService.ShowMessageDialog("هشدار","بازاریاب نمی تواند بدون گروه باشد");
                return;
            }
            // On the create path each selected group becomes one link that carries only its Id.
            // The entity returned by InsertMarketer replaces the local one, so the caller receives
            // what the service returned.
            if (editedMarketer is null)
            {
                var newMarketer = new TrMarketers
                {
                    Address = Address,
                    Name = Name,
                    MarketerGroupItems = SelectedMarketerGroups.Cast<TrMarketerGroups>().Select(a => new TrMarketerGroupItems
                    {
                        MarketerGroupId = a.Id
                    }).ToList(),
                    Phone = Phone,
                    UId = UId
                };
                newMarketer = await sellService.InsertMarketer(newMarketer);
            
                var param = new DialogParameters
                {
                    { "marketer", newMarketer }
                };
                // The result key is "marketer" here and "editedMarketer" on the edit path, so the
                // caller can tell which case ran.
                RequestClose.Invoke(new DialogResult(ButtonResult.OK, param));
            }
            else
            {
                // On the edit path UId keeps its loaded value, while phone, address, name and the
                // group links are overwritten; the link list is replaced as a whole, not merged.
                editedMarketer.Phone = Phone;
                editedMarketer.MarketerGroupItems = SelectedMarketerGroups.Cast<TrMarketerGroups>().Select(a => new TrMarketerGroupItems
                {
                    MarketerGroupId = a.Id
                }).ToList();
                editedMarketer.Address = Address;
                editedMarketer.Name = Name;
          
                editedMarketer = await sellService.EditMarketer(editedMarketer);
                var param = new DialogParameters
                {
                    {"editedMarketer",editedMarketer}
                };
                RequestClose.Invoke(new DialogResult(ButtonResult.OK, param));
            }
        }
        
        public string Title => "افزودن بازاریاب جدید";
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
            // A "marketerGroups" List<TrMarketerGroups> is read on every open, whether creating or
            // editing.
            MarketerGroups.AddRange(parameters.GetValue<List<TrMarketerGroups>>("marketerGroups"));

            if (parameters.ContainsKey("editedMarketer"))
            {
                editedMarketer = parameters.GetValue<TrMarketers>("editedMarketer");
                UId = editedMarketer.UId;
                // The pre-selection comes from each existing link's MarketerGroup value, so the
                // passed marketer needs those loaded.
                SelectedMarketerGroups.AddRange(editedMarketer.MarketerGroupItems.Select(a=>a.MarketerGroup));
                Name = editedMarketer.Name;
                Phone = editedMarketer.Phone;
                Address = editedMarketer.Address;
                Subject = "ویرایش بازاریاب";
            }
            else
            {
                Subject = "افزودن بازاریاب جدید";
                // The suggested UId arrives asynchronously, so it appears shortly after the dialog
                // opens.
                UId = await sellService.GetLatestMarketerUId();
            }
        }

        #endregion
    }
}
