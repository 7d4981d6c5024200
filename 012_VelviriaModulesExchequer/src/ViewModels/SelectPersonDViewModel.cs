/*
 * A dialog view model that lets the user pick one FloatItemGroupDto from a list the opener passes
 * under the key "persons". Submit does nothing until a person is selected. It then closes with OK
 * and returns the selection under the key "person", the key the opener must read. The dialog title
 * is empty.
 */
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Exchequer.ViewModels
{
    class SelectPersonDViewModel : BindableBase, IDialogAware
    {
        FloatItemGroupDto person;
        public FloatItemGroupDto Person { get => person; set => SetProperty(ref person, value); }
        public string Title => "";

        public event Action<IDialogResult> RequestClose;

        public DelegateCommand SubmitCommand { get; set; }
        public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new ObservableCollection<FloatItemGroupDto>();
        

        public SelectPersonDViewModel()
        {
            this.SubmitCommand = new DelegateCommand(Submit);
        }

        void Submit()
        {
            // With no selection the dialog stays open and no result is sent.
            if (Person == null) return;

            var p = new DialogParameters();
            p.Add("person", Person);
            RequestClose.Invoke(new DialogResult(ButtonResult.OK, p));
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // The opener must pass a List<FloatItemGroupDto> under exactly this key. The items are
            // appended to Persons.
            this.Persons.AddRange(parameters.GetValue<List<FloatItemGroupDto>>("persons"));
        }
    }
}
