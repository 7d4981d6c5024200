/*
 * Dialog view model for choosing which persons become servicemen. When the dialog opens it loads
 * all persons and existing servicemen, then lists the servicemen and only the persons not already
 * linked to one. AddServiceman inserts a serviceman for the selected Person, appends the saved
 * record with a running number, and takes that person out of the choice list.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Projects.Elevator.Main.ViewModels
{
    internal class ElServicemenDViewModel : BindableBase, IDialogAware
    {
        public ObservableCollection<NumericDto<ElServiceman>> Servicemen { get; set; } = new ObservableCollection<NumericDto<ElServiceman>>();
        public ObservableCollection<FloatPersons> Persons { get; set; } = new ObservableCollection<FloatPersons>();

        private FloatPersons person;
        public FloatPersons Person
        {
            get { return person; }
            set { SetProperty(ref person, value); }
        }

        private readonly IElevatorService service;
        private readonly IDialogService dialogService;

        public DelegateCommand AddServicemanCommand { get; set; }


        bool isEdit;

        public ElServicemenDViewModel(IElevatorService service, IDialogService dialogService)
        {
            AddServicemanCommand = new DelegateCommand(AddServiceman);
            this.service = service;
            this.dialogService = dialogService;
        }

        private async void AddServiceman()
        {
            // Without a selection a warning dialog is shown and nothing is inserted.
            if (Person == null)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا شخص را انتخاب کنید");
                return;
            }
            var serviceman = new ElServiceman
            {
                PersonId = Person.Id
            };

            // The object returned by the insert replaces the local one, so the row holds what the
            // service stored.
            serviceman = await service.InsertServiceman(serviceman);
            // Numbering follows list position: with three rows shown, the new one gets 4.
            Servicemen.Add(new NumericDto<ElServiceman>(serviceman, Servicemen.Count + 1));
            Persons.Remove(Person);
            // Clearing the selection stops the same person from being submitted twice.
            Person = null;
        }

        public string Title
        {
            get
            {
                return "مدیریت سرویس کارها";
            }
        }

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
            var allPersons = await service.GetPersons();
            var servicemen = await service.GetServicemen();

            // When no persons are returned, neither list is filled, not even the existing
            // servicemen.
            if (allPersons.Any())
            {
                var alreadyPersons = servicemen.Select(a => a.Item.PersonId).ToList();
                Persons.AddRange(allPersons.Where(a => !alreadyPersons.Contains(a.Id)));
                Servicemen.AddRange(servicemen);
            }
        }
    }
}
