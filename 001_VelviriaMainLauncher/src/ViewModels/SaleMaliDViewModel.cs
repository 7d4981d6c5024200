/*
 * Backs a Prism dialog for managing SaleMali records, which are periods with a description and
 * From/Until dates. When the dialog opens, it loads every record from the user service. One shared
 * form (Name, StartDate, EndDate) feeds Submit. Submit inserts a new record, but after Edit has
 * stored a row in editedSaleMali and set isEdit, it updates that row instead, until an update
 * succeeds. SetActive writes the chosen record to ConstValues.SaleMali, recomputes IsActive for
 * each row and publishes SaleMaliEvent. Service failures are shown through Status and leave the
 * form as it was.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Main.Launcher.Models;
using Velviria.Main.Launcher.Events;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using System.Windows;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;

namespace Velviria.Main.Launcher.ViewModels
{
    internal class SaleMaliDViewModel : BindableBase, IDialogAware
    {
        private string name;
        private SaleMaliDto saleMali;

        public ObservableCollection<SaleMaliDto> SaleMalis { get; set; } = new();

        public SaleMaliDto SaleMali
        {
            get => saleMali;
            set => SetProperty(ref saleMali, value);
        }

        private readonly ISharedUserService userService;
        private readonly IEventAggregator eventAggregator;

        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand<SaleMaliDto> EditCommand { get; set; }
        public DelegateCommand<SaleMaliDto> SetActiveCommand { get; set; }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        private DateTime startDate = DateTime.Now;
        public DateTime StartDate
        {
            get => startDate;
            set => SetProperty(ref startDate, value);
        }

        /// <summary>
        /// The form starts with a range that begins now and ends 365 days later.
        /// </summary>
        private DateTime endDate = DateTime.Now.AddDays(365);
        public DateTime EndDate
        {
            get => endDate;
            set => SetProperty(ref endDate, value);
        }

        private string status;
        public string Status
        {
            get => status;
            set => SetProperty(ref status, value);
        }

        public SaleMaliDViewModel(ISharedUserService userService, IEventAggregator eventAggregator)
        {
            SubmitCommand=new DelegateCommand(Submit);
            EditCommand=new DelegateCommand<SaleMaliDto>(Edit);
            SetActiveCommand=new DelegateCommand<SaleMaliDto>(SetActive);
            this.userService = userService;
            this.eventAggregator = eventAggregator;
        }

        private void SetActive(SaleMaliDto obj)
        {
            // A null argument does nothing, so no event is published.
            if (obj is null)
                return;

            ConstValues.SaleMali=obj.SaleMali;

            SaleMalis.NotifyItemsUpdated(SaleMalis.ToList(), saleMali =>
            {
                // A row counts as active when its record compares equal, using ==, to the value
                // just stored in ConstValues.SaleMali.
                saleMali.IsActive=saleMali.SaleMali==ConstValues.SaleMali;
                return saleMali;
            });

            // The event is published after the shared value and the rows have been updated, so
            // subscribers see the new active period.
            eventAggregator.GetEvent<SaleMaliEvent>().Publish(obj.SaleMali);
        }

        private bool isEdit;
        private SaleMaliDto editedSaleMali;
        private string submitContent = "ثبت سال مالی جدید";
        private void Edit(SaleMaliDto obj)
        {
            // Edit only fills the form and switches Submit into update mode; nothing is saved
            // until Submit runs. A null From or Until appears in the form as DateTime.MinValue
            // because of GetValueOrDefault.
            if (obj is null)
                return;
            SubmitContent="ویرایش سال مالی";
            isEdit=true;
            editedSaleMali=obj;
            var saleMali = obj.SaleMali;
            StartDate=saleMali.From.GetValueOrDefault();
            EndDate=saleMali.Until.GetValueOrDefault();
            Name=saleMali.Desc;
        }


        public string SubmitContent
        {
            get { return submitContent; }
            set { SetProperty(ref submitContent, value); }
        }

        private void Submit()
        {
            if (isEdit)
            {
                // The form values are written into the existing entity before the update call, so
                // the entity keeps them whether or not the call succeeds.
                editedSaleMali.SaleMali.Desc=Name;
                editedSaleMali.SaleMali.From=StartDate;
                editedSaleMali.SaleMali.Until=EndDate;

                var response = userService.UpdateSaleMali(editedSaleMali.SaleMali);

                if (response.Status != Velviria.Models.Dtos.Common.Response.ResponseStatus.Success)
                {
                    Status=response.Message;
                    return;
                }

                // The row with the same Id is replaced. First throws if no row has that Id.
                SaleMalis[SaleMalis.IndexOf(SaleMalis.First(a => a.SaleMali.Id==editedSaleMali.SaleMali.Id))]=editedSaleMali;

                SaleMalis.Refresh();

                // Edit mode is reset only after a successful update; a failed update returns early
                // and stays in edit mode.
                editedSaleMali=null;
                isEdit=false;
                SubmitContent="ثبت سال مالی جدید";
            }
            else
            {
                var saleMali = new MainSaleMali
                {
                    Desc = Name,
                    From = StartDate,
                    Until = EndDate
                };
                var response = userService.InsertSaleMali(saleMali);

                if (response.Status != Velviria.Models.Dtos.Common.Response.ResponseStatus.Success)
                {
                    Status=response.Message;
                    return;
                }

                // The new row wraps the entity the service returned, not the local one. It is not
                // marked active.
                SaleMalis.Add(new() { SaleMali = response.Payload });
            }

            // Only reached on success. Status and Name are cleared, but the dates keep their
            // current values for the next entry.
            Status=null;
            Name=null;
        }

        public string Title => "";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        { }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Result blocks the calling thread until GetSaleMalis completes. Each record is
            // wrapped with IsActive set by comparing it to ConstValues.SaleMali, and the rows are
            // appended to any already in the collection.
            var saleMalis = userService.GetSaleMalis().Result;

            SaleMalis.AddRange(saleMalis.Select(a => new SaleMaliDto { SaleMali = a, IsActive=a==ConstValues.SaleMali }));
        }
    }
}
