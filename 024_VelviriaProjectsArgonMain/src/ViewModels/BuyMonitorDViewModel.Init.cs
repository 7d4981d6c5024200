using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Services.Dialogs;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;

namespace Velviria.Projects.Argon.Main.ViewModels
{
    // The constructor of the buy monitor: the services, the two logs and the filter command.
    partial class BuyMonitorDViewModel
    {
        public BuyMonitorDViewModel(IArgonService argonService, IDialogService dialogService, IArgonRepo argonRepo)
        {
            this.argonService = argonService;
            this.dialogService = dialogService;
            this.argonRepo = argonRepo;
            MainLogs = new ObservableCollection<LogModel>();
            TxLogs = new ObservableCollection<LogModel>();
            FilterCommand = new DelegateCommand(Filter);
        }
    }
}
