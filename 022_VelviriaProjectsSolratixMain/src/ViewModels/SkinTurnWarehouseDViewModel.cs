/*
 * A dialog for recording the materials used for each service of a turn. OnDialogOpened loads the
 * turn named by "turnId", its saved consumes, the service components of its services, the
 * warehouses, products and categories. It then builds one ServiceConsumeModel row per component,
 * filled first from the component's defaults and then overridden by any saved consume for the same
 * service. Submit turns the complete rows into consume entities, replaces the turn's Consumes with
 * them, saves the turn and closes. The shared turn field is set only by OnDialogOpened, so Submit
 * depends on loading having finished.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Solratix.Main.ViewModels;

internal class SkinTurnWarehouseDViewModel : BindableBase, IDialogAware
{
    private string patientName;

    private string patientLastName;

    private string patientNationalCode;

    private string patientMobile;
    /// <summary>
    /// Loaded in OnDialogOpened and reused by Submit, which writes the new consumes onto turn.Turn.
    /// </summary>
    private TurnDto turn;

    public string PatientName
    {
        get { return patientName; }
        set { SetProperty(ref patientName, value); }
    }

    public string PatientLastName
    {
        get { return patientLastName; }
        set { SetProperty(ref patientLastName, value); }
    }

    public string PatientNationalCode
    {
        get { return patientNationalCode; }
        set { SetProperty(ref patientNationalCode, value); }
    }

    public string PatientMobile
    {
        get { return patientMobile; }
        set { SetProperty(ref patientMobile, value); }
    }

    public DelegateCommand SubmitCommand { get; set; }

    public ObservableCollection<ServiceConsumeModel> ServiceModels { get; set; } = new ObservableCollection<ServiceConsumeModel>();
    private readonly ISolratixRepo repo;
    private readonly ISharedTradeServices sharedTradeService;

    public SkinTurnWarehouseDViewModel(ISolratixRepo repo, ISharedTradeServices sharedTradeService)
    {
        this.repo = repo;
        this.sharedTradeService = sharedTradeService;
        SubmitCommand = new DelegateCommand(Submit);
    }

    private async void Submit()
    {
        // Rows with no product, no warehouse or an amount of zero or less are dropped. Unit is not
        // copied into the entity.
        var consums = ServiceModels.Where(a => a.Product != null && a.Amount > 0 && a.Warehouse != null)
                                   .Select(a => new AkSkinTurnConsumes()
                                   {
                                       ProductId = a.Product.Id,
                                       Amount = a.Amount,
                                       WarehouseId = a.Warehouse.Id,
                                       ServiceId = a.Service.Id
                                   }).ToList();
        // The list replaces the whole Consumes collection, so rows dropped above are not kept on
        // the turn.
        turn.Turn.Consumes = consums;
        await repo.UpdateTurn(turn.Turn);
        RequestClose.Invoke(null);
    }

    public string Title => "مواد مصرفی از انبار پوست و مو یا لیزر";
    public event Action<IDialogResult> RequestClose;
    public bool CanCloseDialog() => true;
    public void OnDialogClosed()
    {
    }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        turn = await repo.GetTurn(parameters.GetValue<int>("turnId"));

        var consumes = await repo.GetSkinConsumes(turn.Turn.Id);
        // Components are fetched by the ServiceId of each service attached to the turn, giving one
        // row per returned component.
        var serviceComponents = await repo.GetServiceComponents(turn.Services.Select(a => a.Service.ServiceId));
        var warehouses = (await sharedTradeService.GetWarehouses()).Result.ToList();
        var allProducts = (await sharedTradeService.GetSimpleProducts(ProductTypes.Kala)).ToList();
        var cats = sharedTradeService.GetCats().ToList();
        foreach (var component in serviceComponents)
        {
            // Cat is assigned before Product, so the Products list already holds the chosen
            // product's category when Product is set. Row numbers run 1, 2, 3 in component order.
            var model = new ServiceConsumeModel(warehouses, allProducts, cats)
            {
                Service = component.Service,
                Row = ServiceModels.Count + 1,
                Warehouse = warehouses.FirstOrDefault(a => a.Id == component.WarehouseId),
                Cat = cats.FirstOrDefault(a => a.Id == component.Product?.CatId),
                Product = allProducts.FirstOrDefault(a => a.Id == component.ProductId),
            };
            // A saved consume for the same service replaces the component's defaults. Each matched
            // consume is removed at the end, so two components of one service take two different
            // saved consumes in order; a third finds none and keeps its defaults.
            if (consumes.Any(a => a.ServiceId == model.Service.Id))
            {
                model.Amount = consumes.First(a => a.ServiceId == model.Service.Id).Amount;
                model.Warehouse = warehouses.FirstOrDefault(a => a.Id == consumes.First(d => d.ServiceId == model.Service.Id).WarehouseId);
                // If the saved consume has no loaded Product, no category matches, so Cat becomes
                // null and Products is emptied.
                model.Cat = cats.FirstOrDefault(a => a.Id == consumes.First(d => d.ServiceId == model.Service.Id).Product?.CatId);
                model.Product = allProducts.FirstOrDefault(a => a.Id == consumes.First(d => d.ServiceId == model.Service.Id).ProductId);
                consumes.Remove(consumes.First(a => a.ServiceId == model.Service.Id));
            }

            ServiceModels.Add(model);
        }
    }
}
