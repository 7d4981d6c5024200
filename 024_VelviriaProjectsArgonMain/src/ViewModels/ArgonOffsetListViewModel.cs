/*
 * An offset list page built like the commission list. The grid fetches pages of offsets through
 * GetOffsets, and RefreshCommand raises a RefreshFactors change notification as a reload signal.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.General;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Argon.Main.ViewModels
{
    internal class ArgonOffsetListViewModel : ViewModelBase, INavigationAware
    {
        private ArgOffsetDto offset;
        private readonly IOffsetService offsetService;

        public ArgOffsetDto Offset
        {
            get { return offset; }
            set { SetProperty(ref offset, value);}
        }
        public DelegateCommand RefreshCommand { get; set; }

        public ArgonOffsetListViewModel(IOffsetService offsetService)
        {
            RefreshCommand = new DelegateCommand(Refresh);
            Title = "لیست تهاتر ها";
            this.offsetService = offsetService;
        }
        private void Refresh()
        {
            // No RefreshFactors property exists, so the name is only a signal for PropertyChanged
            // subscribers.
            RaisePropertyChanged("RefreshFactors");
        }
        public override bool IsRepeat => false;
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;
        public void OnNavigatedFrom(NavigationContext navigationContext) { }
        public void OnNavigatedTo(NavigationContext navigationContext) { }
        /// <summary>
        /// Wraps page and take in a ListFindRequest and waits synchronously on the offset service,
        /// so the caller blocks until the paginated result returns.
        /// </summary>
        internal PaginatedList<ArgOffsetDto> GetOffsets(int page, int take)
        {
            return Amazon.Runtime.Internal.Util.AsyncHelpers.RunSync(async () => await offsetService.GetOffsets(new ListFindRequest(page,take)));
        }
    }
}
