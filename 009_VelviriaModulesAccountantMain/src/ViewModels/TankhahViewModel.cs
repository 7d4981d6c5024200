/*
 * Lists the AccTankhah items for a navigable view and lets the user add new ones. Each navigation
 * to the view reloads the list from the account service. AddCommand opens the "AddTankhahDView"
 * dialog and appends the item it returns when the dialog ends with OK.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    class TankhahViewModel : ViewModelBase, INavigationAware
    {
        private readonly IDialogService dialogService;
        private readonly IAccountService accountService;

        public DelegateCommand AddCommand { get; set; }

        public ObservableCollection<AccTankhah> TankhahItems { get; set; } = new ObservableCollection<AccTankhah>();
        public TankhahViewModel(IDialogService dialogService, IAccountService accountService)
            : base()
        {
            Title = "مدیریت تنخواه ها";
            this.dialogService = dialogService;
            this.accountService = accountService;
            AddCommand = new DelegateCommand(Add);
        }

        private void Add()
        {
            // The Desc values of the items currently listed are passed to the dialog under the key
            // "descs".
            IDialogParameters param = new DialogParameters
            {
                { "descs", TankhahItems.Select(a=>a.Desc ).AsEnumerable() }
            };
            dialogService.ShowDialog("AddTankhahDView", param, r =>
            {
                // Only an OK result adds anything. The new item is read from the "tankhah"
                // parameter and appended locally without reloading from the service.
                if (r.Result == ButtonResult.OK)
                {
                    var tol = r.Parameters.GetValue<AccTankhah>("tankhah");
                    TankhahItems.Add(tol);
                }
            });
        }

        public override bool IsRepeat => false;

        /// <summary>
        /// Returning true lets Prism reuse this instance for every navigation to the view, so
        /// OnNavigatedTo reloads the same collection.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Items are cleared before appending, so each navigation back to this view reloads
            // the funds once.
            var items = await accountService.GetTankhahItems();
            // Clearing happens after the await, so the old list stays visible until the new items
            // arrive.
            TankhahItems.Clear();
            TankhahItems.AddRange(items);
        }
    }
}
