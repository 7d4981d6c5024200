using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Services.Dialogs;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;

namespace Velviria.Projects.Argon.Main.ViewModels
{
	// The constructor of the payment monitor: the services, the two logs and the filter command.
	internal partial class PaymentMonitorDViewModel
	{
		public PaymentMonitorDViewModel(IArgonService argonService, IDialogService dialogService, IArgonRepo argonRepo)
		{
			this.argonService = argonService;
			this.dialogService = dialogService;
			this.argonRepo = argonRepo;
			MainLogs = new ObservableCollection<BuyMonitorDViewModel.LogModel>();
			TxLogs = new ObservableCollection<BuyMonitorDViewModel.LogModel>();
			FilterCommand = new DelegateCommand(Filter);
		}
	}
}
