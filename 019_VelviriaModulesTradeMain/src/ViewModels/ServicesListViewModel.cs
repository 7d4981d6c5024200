/*
 * Lists services and lets the user add, edit or remove one through dialogs. After each confirmed
 * change the list is reloaded by executing RefreshCommnad. That command clears Services and
 * refills it from the product service. Edit and remove act on the currently selected Service and
 * show a warning instead when nothing is selected. The navigation callbacks leave the list
 * untouched.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class ServicesListViewModel : ViewModelBase, INavigationAware
    {
        private readonly IProductService productService;
        private readonly IDialogService dialogService;
        private TrServices _service;

        /// <summary>
        /// Holds the selected service, which edit and remove operate on; null means nothing is
        /// selected.
        /// </summary>
        public TrServices Service
        {
            get { return _service; }
            set { SetProperty(ref _service, value); }
        }

        public DelegateCommand RefreshCommnad { get; set; }
        public DelegateCommand AddServiceCommand { get; set; }
        public DelegateCommand EditServiceCommand { get; set; }
        public DelegateCommand RemoveServiceCommand { get; set; }

        public ObservableCollection<TrServices> Services { get; set; } = new();

        public ServicesListViewModel(IProductService productService, IDialogService dialogService)
        {
            Title = "لیست خدمات";
            RefreshCommnad = new DelegateCommand(Refresh);
            AddServiceCommand = new DelegateCommand(AddService);
            EditServiceCommand = new DelegateCommand(EditFactor);
            RemoveServiceCommand = new DelegateCommand(RemoveService);
            this.productService = productService;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// Removal happens only after the user answers Yes in a confirmation box, so the actual
        /// work runs inside the async dialog callback.
        /// </summary>
        private void RemoveService()
        {
            if (Service == null)
            {
                dialogService.ShowMessageDialog(Title: "هشدار", message: "هیچ خدمتی انتخاب نشده است");
            }
            else
            {
                dialogService.ShowMessageDialog("هشدار", "آیا از حذف این خدمت اطمینان دارید؟", type: ButtonsType.YesNo, async r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        // Service is read when the user confirms, not when the command started,
                        // and the removal is awaited so the reload that follows no longer shows
                        // the item.
                        await productService.RemoveService(Service);

                        RefreshCommnad.Execute();

                    }
                });
            }

        }

        /// <summary>
        /// Opens the same dialog used for adding, but hands it the selected service under the key
        /// "service" so it edits that item instead of creating one.
        /// </summary>
        private void EditFactor()
        {
            if (Service == null)
            {
                dialogService.ShowMessageDialog(Title: "هشدار", message: "هیچ خدمتی انتخاب نشده است");
            }
            else
            {
                var p = new DialogParameters
                {
                    { "service", Service }
                };

                // The list is reloaded only when the dialog closes with Yes; cancelling leaves it
                // as it was.
                dialogService.ShowDialog("AddServiceDView", p, r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        RefreshCommnad.Execute();
                    }
                });
            }
        }

        /// <summary>
        /// Opens the dialog without parameters, so it starts empty for a new service.
        /// </summary>
        private void AddService()
        {
            dialogService.ShowDialog("AddServiceDView", r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommnad.Execute();
                }
            });
        }

        /// <summary>
        /// Clearing runs before the await, so the bound list is empty until the service returns the
        /// new set.
        /// </summary>
        private async void Refresh()
        {
            Services.Clear();
            Services.AddRange(await productService.GetServices());
        }

        public override bool IsRepeat
        {
            get { return false; }
        }

        /// <summary>
        /// Returning true lets Prism reuse this existing instance whenever this view is navigated
        /// to, rather than creating a new one.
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
