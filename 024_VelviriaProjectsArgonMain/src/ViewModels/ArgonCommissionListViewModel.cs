/*
 * A commission list page whose grid pulls data one page at a time through GetCommissions, which
 * calls the commission service. RefreshCommand only raises a RefreshFactors change notification as
 * a reload signal for the view.
 */
using System;
using Velviria.Libs.Core.Helpers;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.General;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Argon.Main.ViewModels
{
    internal class ArgonCommissionListViewModel : ViewModelBase, INavigationAware
    {
        private ArgCommissionDto commission;
        private readonly ICommissionService commissionService;

        public ArgCommissionDto Commission
        {
            get { return commission; }
            set { SetProperty(ref commission, value); }
        }
        public DelegateCommand RefreshCommand { get; set; }

        public ArgonCommissionListViewModel(ICommissionService commissionService)
        {
            RefreshCommand = new DelegateCommand(Refresh);
            Title = "لیست کمیسیون ها";
            this.commissionService = commissionService;
        }
        private void Refresh()
        {
            // RefreshFactors is not a property here, so it works only as a named signal to
            // PropertyChanged listeners.
            RaisePropertyChanged("RefreshFactors");
        }
        public override bool IsRepeat => false;
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;
        public void OnNavigatedFrom(NavigationContext navigationContext) { }
        public void OnNavigatedTo(NavigationContext navigationContext) { }
        /// <summary>
        /// page and take go straight into ListFindRequest, and the returned PaginatedList carries
        /// the items for that page. The async service call is run synchronously, so the calling
        /// thread waits until the page arrives.
        /// </summary>
        internal PaginatedList<ArgCommissionDto> GetCommissions(int page, int take)
        {
            return Amazon.Runtime.Internal.Util.AsyncHelpers.RunSync(async () => await commissionService.GetCommissions(new ListFindRequest(page, take)));
        }
    }
}
