using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Modules.Trade.Main.ViewModels;

// The warehouses list of the base-data menu: adds and edits through AddWarehouseDView, user access through WarehouseAccessDView.
internal class WarehousesViewModel : ViewModelBase, INavigationAware
{
    private readonly IWarehouseService warehouseService;
    private readonly IDialogService dialogService;

    public WarehousesViewModel(IWarehouseService warehouseService, IDialogService dialogService)
    {
        this.warehouseService = warehouseService;
        this.dialogService = dialogService;
        Title = "انبارها";
        AddWarehouseCommand = new DelegateCommand(AddWarehouse);
        EditWarehouseCommand = new DelegateCommand<WarehouseItemDto>(EditWarehouse);
        WarehouseAccessCommand = new DelegateCommand<WarehouseItemDto>(WarehouseAccess);
    }

    public ObservableCollection<WarehouseItemDto> Warehouses { get; } = new();
    public DelegateCommand AddWarehouseCommand { get; }
    public DelegateCommand<WarehouseItemDto> EditWarehouseCommand { get; }
    public DelegateCommand<WarehouseItemDto> WarehouseAccessCommand { get; }

    private async Task LoadWarehouses()
    {
        var response = await warehouseService.GetWarehouses();
        Warehouses.Clear();
        if (response.Status != ResponseStatus.Success)
        {
            dialogService.ShowMessageDialog("هشدار", response.Message);
            return;
        }
        Warehouses.AddRange(response.Payload.Select(a => new WarehouseItemDto { Warehouse = a }));
    }

    private void AddWarehouse() =>
        dialogService.ShowDialog("AddWarehouseDView", async r =>
        {
            if (r.Result == ButtonResult.Yes)
                await LoadWarehouses();
        });

    private void EditWarehouse(WarehouseItemDto item)
    {
        if (item == null)
            return;
        dialogService.ShowDialog("AddWarehouseDView", new DialogParameters { { "isEdit", true }, { "warehouse", item.Warehouse } }, async r =>
        {
            if (r.Result == ButtonResult.Yes)
                await LoadWarehouses();
        });
    }

    private void WarehouseAccess(WarehouseItemDto item)
    {
        if (item != null)
            dialogService.ShowDialog("WarehouseAccessDView", new DialogParameters { { "warehouse", item.Warehouse } }, _ => { });
    }

    public async void OnNavigatedTo(NavigationContext navigationContext) => await LoadWarehouses();
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public void OnNavigatedFrom(NavigationContext navigationContext) { }
}
