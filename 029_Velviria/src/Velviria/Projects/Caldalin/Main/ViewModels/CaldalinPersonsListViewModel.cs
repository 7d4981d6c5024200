/*
 * Shows the persons list and reloads Persons from the service on every navigation to the view.
 * IsNavigationTarget returns true, so the same instance is reused, and clearing before adding
 * keeps old rows from repeating.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Entities;
using Velviria.Projects.Caldalin.Models.Service.Contracts;
using Prism.Regions;
using System.Collections.ObjectModel;

namespace Velviria.Projects.Caldalin.Main.ViewModels
{
    internal class CaldalinPersonsListViewModel : ViewModelBase, INavigationAware
    {
        private readonly ICaldalinService service;

        /// <summary>
        /// Cleared and refilled in place rather than replaced, so bindings keep pointing at the
        /// same collection instance.
        /// </summary>
        public ObservableCollection<CaldalinPersons> Persons { get; set; } = new ObservableCollection<CaldalinPersons>();

        public CaldalinPersonsListViewModel(ICaldalinService service)
        {
            this.service = service;
            Title = "اشخاص و واحدها";
        }

        public override bool IsRepeat => false;

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// Each navigation replaces the contents of Persons with the service's persons.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            var persons = await service.GetPersons();
            Persons.Clear();
            Persons.AddRange(persons);
        }
    }
}
