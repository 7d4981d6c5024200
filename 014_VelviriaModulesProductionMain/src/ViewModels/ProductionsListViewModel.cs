using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos;
using Velviria.Modules.Production.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Production.Main.ViewModels
{
    /// <summary>
    /// Paged list of production runs: the view asks for the count and for each page, the filter
    /// dialog narrows both, and a run saved in the production dialog reloads the list.
    /// </summary>
    internal class ProductionsListViewModel : ViewModelBase, INavigationAware
    {
        private readonly IProductionService productionService;
        private readonly IDialogService dialogService;
        private SellFactorFindRequest filterRequest = new();
        private bool isLoaded;

        public DelegateCommand AddCommand { get; set; }
        public DelegateCommand FilterCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }

        public ProductionsListViewModel(IProductionService productionService, IDialogService dialogService)
        {
            Title = "لیست تولید";
            this.productionService = productionService;
            this.dialogService = dialogService;
            AddCommand = new DelegateCommand(Add);
            FilterCommand = new DelegateCommand(Filter);
            RefreshCommand = new DelegateCommand(RefreshFactors);
        }

        private void Add()
        {
            dialogService.ShowDialog("AddProductionDView", r =>
            {
                if (r.Result == ButtonResult.Yes)
                    RefreshFactors();
            });
        }

        private void Filter()
        {
            dialogService.ShowDialog("ProductionFilterDView", r =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    filterRequest = r.Parameters.GetValue<SellFactorFindRequest>("request");
                    RefreshFactors();
                }
            });
        }

        internal int GetProductionsCount() => productionService.GetAllProductionsCount(filterRequest);

        internal IEnumerable<ProductionDto> GetProductions(int skip, int take)
        {
            filterRequest.Skip = skip;
            filterRequest.Take = take;
            return AsyncHelpers.RunSync(() => productionService.GetProductions(filterRequest));
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (isLoaded) return;
            isLoaded = true;
            RefreshFactors();
        }
    }
}
