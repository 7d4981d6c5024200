using System.Collections.ObjectModel;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Velviria.Models.Dtos;
using Velviria.Modules.Events.Data.Models;
using Velviria.Modules.Events.Data.Repository;

namespace Velviria.Main.Launcher.ViewModels
{
    // The shell's events dialog: the cheques with their bank, person and latest status.
    internal class VelviriaEventsDViewModel : BindableBase, IDialogAware
    {
        private readonly IEventRepository eventRepository;

        public ObservableCollection<ChequeDto> Cheques { get; } = new();

        public string Title => "رویدادها";

        public event Action<IDialogResult> RequestClose;

        public VelviriaEventsDViewModel(IEventRepository eventRepository)
        {
            this.eventRepository = eventRepository;
        }

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            Cheques.AddRange(await eventRepository.GetCheques(new FilterChequeRequest()));
        }
    }
}
