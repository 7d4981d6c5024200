using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Services.Dialogs;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Services.Contracts;

namespace Velviria.Projects.Argon.Main.ViewModels
{
    // The constructor of the log monitor: the service, the file list, the selected file's lines and
    // the two commands.
    internal partial class ArgonLogMonitorDViewModel
    {
        public ArgonLogMonitorDViewModel(IArgonService argonService, IDialogService dialogService)
        {
            this.argonService = argonService;
            this.dialogService = dialogService;
            MainLogs = new ObservableCollection<LogDto>();
            TxLogs = new ObservableCollection<LogModel>();
            FilterCommand = new DelegateCommand(Filter);
            LogFileSelectedCommand = new DelegateCommand<LogDto>(LogFileSelected);
        }
    }
}
