using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Services.Dialogs;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;

namespace Velviria.Projects.Argon.Main.ViewModels
{
	// The constructor of the receive monitor: the services, the two logs and the filter command.
	internal partial class ReceiveMonitorDViewModel
	{
		public ReceiveMonitorDViewModel(IArgonService argonService, IDialogService dialogService, IArgonRepo argonRepo)
		{
			this.argonService = argonService;
			this.dialogService = dialogService;
			this.argonRepo = argonRepo;
			MainLogs = new ObservableCollection<SellMonitorDViewModel.LogModel>();
			TxLogs = new ObservableCollection<SellMonitorDViewModel.LogModel>();
			FilterCommand = new DelegateCommand(Filter);
		}
	}
}
