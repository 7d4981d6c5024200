/*
 * Lists the multi-dimension products returned by the production service and opens a shared dialog
 * to add or edit a product formula. Refresh replaces the bound collection's contents with a fresh
 * service result. Add and Edit open the same dialog; Edit passes the selected product into it.
 * Either one refreshes the list only when the dialog closes with OK. The navigation hooks do no
 * work, so the list is reloaded only when RefreshCommand runs.
 */
using System.Collections.ObjectModel;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Dtos;
using Velviria.Modules.Production.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Production.Main.ViewModels
{
    internal class ProductFormulasViewModel : ViewModelBase, INavigationAware
    {
        private readonly IProductionService productionService;
        private readonly IDialogService dialogService;
        private readonly ISharedTradeServices tradeService;
        /// <summary>
        /// Backing field for MultiDimProduct; SetProperty raises a change notification only when
        /// the new value differs from the stored one.
        /// </summary>
        private ProductDto? multiDimProduct;

        public ProductDto? MultiDimProduct
        {
            get => multiDimProduct; 
            set => SetProperty(ref multiDimProduct, value);
        }

        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand AddCommand { get; set; }
        public DelegateCommand<ProductDto?> EditCommand { get; set; }
        public DelegateCommand<ProductDto?> RemoveCommand { get; set; }
        /// <summary>
        /// The same collection instance is kept for the view model's lifetime, and Refresh only
        /// changes its contents, so bindings to it never have to be re-pointed.
        /// </summary>
        public ObservableCollection<ProductDto> MultiDimProducts { get; set; } = new ObservableCollection<ProductDto>();

        public ProductFormulasViewModel(
            IProductionService productionService,
            IDialogService dialogService,
            ISharedTradeServices productService
            )
        {
            Title = "فرمول های ساخت";
            // Add and Edit run this command from their dialog callbacks, so it must be assigned
            // here before either dialog can be shown.
            RefreshCommand = new DelegateCommand(Refresh);
            this.productionService = productionService;
            this.dialogService = dialogService;
            this.tradeService = productService;
            AddCommand = new DelegateCommand(Add);
            EditCommand = new DelegateCommand<ProductDto?>(Edit);
            RemoveCommand = new DelegateCommand<ProductDto?>(Remove);
        }

        private async void Remove(ProductDto? obj)
        {
        }

        /// <summary>
        /// Takes the row to edit as the command parameter and does nothing when no row is given.
        /// </summary>
        private void Edit(ProductDto? obj)
        {
            if (obj == null) return;

            var p = new DialogParameters();
            p.Add("product", obj);
            // The product is passed under the key "product". Any result other than OK, such as a
            // cancel, leaves the list as it was.
            dialogService.ShowDialog("AddProductFormulaDView", p, r => 
            { 
                if (r.Result == ButtonResult.OK) 
                    RefreshCommand.Execute(); 
            });
        }
        private void Add()
        {
             // Shows the same dialog as Edit but with no "product" parameter.
             dialogService.ShowDialog("AddProductFormulaDView", r => { if (r.Result == ButtonResult.OK) RefreshCommand.Execute(); });
        }

        /// <summary>
        /// Runs from RefreshCommand and is not awaited, so several refreshes can overlap.
        /// </summary>
        private async void Refresh()
        {
            // Clearing after the await, right before adding, keeps two quick refreshes from
            // both clearing before either adds, so no row is listed twice.
            var p = await productionService.GetMultiDimProducts();
            MultiDimProducts.Clear();
            MultiDimProducts.AddRange(p);
        }

        public override bool IsRepeat => false;

        /// <summary>
        /// Returning true lets Prism reuse this instance for every navigation request to the view
        /// instead of creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
