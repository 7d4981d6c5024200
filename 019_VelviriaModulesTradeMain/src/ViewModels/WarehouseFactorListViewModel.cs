/*
 * Lists warehouse factors in a Prism navigation region and lets the user add, edit, remove,
 * refresh and print them. The sell service loads the list on first navigation and on refresh, and
 * the results replace the bound WarehouseFactors collection on the UI dispatcher. Adding and
 * editing both navigate ContentRegion to WarehouseFactorView, and editing passes the selected
 * entity under "factor". Removal checks warehouse access, asks for confirmation, then deletes the
 * accounting doc, the factor and the list row in that order. Printing fills a Stimulsoft report
 * from the selected WarehouseFactor.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Stimulsoft.Report;

namespace Velviria.Modules.Trade.Main.ViewModels;

class WarehouseFactorListViewModel : ViewModelBase, INavigationAware
{
    private readonly ISellService sellService;
    private readonly IRegionManager regionManager;
    private readonly IDialogService dialogService;
    private readonly ISharedAccountService accountService;
    /// <summary>
    /// Set only after a load completes. OnNavigatedTo skips loading once it is true, while
    /// RefreshCommand reloads regardless.
    /// </summary>
    private bool isLoaded;
    /// <summary>
    /// Currently selected row. Print reads it and returns without doing anything when it is null.
    /// </summary>
    private WarehouseFactorDto warehouseFactor;
    public WarehouseFactorDto WarehouseFactor { get => warehouseFactor; set => SetProperty(ref warehouseFactor, value); }
    public DelegateCommand AddFactorCommand { get; set; }
    public DelegateCommand<WarehouseFactorDto> EditFactorCommand { get; set; }
    public DelegateCommand<WarehouseFactorDto> RemoveFactorCommand { get; set; }
    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand PrintCommand { get; set; }

    public WarehouseFactorListViewModel(ISellService sellService, IRegionManager regionManager, IDialogService dialogService, ISharedAccountService docService)
    {
        Title = "لیست حواله انبار";
        this.sellService = sellService;
        this.regionManager = regionManager;
        this.dialogService = dialogService;
        // The docService parameter is stored as accountService, which RemoveFactor uses to delete
        // the factor's accounting doc.
        accountService = docService;
        AddFactorCommand = new DelegateCommand(AddFactor);
        EditFactorCommand = new DelegateCommand<WarehouseFactorDto>(EditFactor);
        RemoveFactorCommand = new DelegateCommand<WarehouseFactorDto>(RemoveFactor);
        // The lambda discards the returned Task, so the reload is started but not awaited.
        RefreshCommand = new DelegateCommand(() => GetWarehouseFactors());
        PrintCommand = new DelegateCommand(Print);
    }

    private void Print()
    {
        if (WarehouseFactor == null) return;

        var pth = "Reports/WarehouseFactor.mrt";
        var r = new StiReport();
        r.Load(pth);
        ((Stimulsoft.Report.Components.StiExpression)r.Dictionary.Variables["DocUId"]).Value = WarehouseFactor.WarehouseFactor?.DocReference?.Doc?.UId.ToString() ?? "";
        ((Stimulsoft.Report.Components.StiExpression)r.Dictionary.Variables["Date"]).Value = WarehouseFactor.Date;
        ((Stimulsoft.Report.Components.StiExpression)r.Dictionary.Variables["UId"]).Value = WarehouseFactor.WarehouseFactor.UId.ToString();
        ((Stimulsoft.Report.Components.StiExpression)r.Dictionary.Variables["Person"]).Value = WarehouseFactor.WarehouseFactor?.Customer?.Name ?? "";
        ((Stimulsoft.Report.Components.StiExpression)r.Dictionary.Variables["User"]).Value = WarehouseFactor.WarehouseFactor.User.Name;
        ((Stimulsoft.Report.Components.StiExpression)r.Dictionary.Variables["Title"]).Value = "حواله خروج از انبار";
        // Each article is copied into a TrSellFactorArticles wrapped in a SellArticleDto so the
        // Number column can use that DTO's UnitQuantityNuumber. The rows are then flattened into
        // anonymous objects and registered as the Items business object. The Unit column prefers
        // the user unit's name and falls back to the base unit's name.
        r.RegBusinessObject("Items", WarehouseFactor.WarehouseFactor.WarehouseFactorArticles.Select(a => new SellArticleDto
        {
            SellFactorArticle = new TrSellFactorArticles()
            {Warehouse = a.Warehouse, Unit = a.Unit, FinalPrice = a.FinalPrice, SellFactorId = a.WarehouseFactorId, Row = a.Row, Quantity = a.Quantity, Product = a.Product, ProductId = a.ProductId, Price = a.Price, Desc = a.Desc, WarehouseId = a.WarehouseId, UnitId = a.UnitId, UserUnit = a.UserUnit, UserUnitId = a.UserUnitId}
        }).Select(a => new
               {
                   Name = a.SellFactorArticle.Product.Name,
                   Number = a.UnitQuantityNuumber,
                   ProductUId = a.SellFactorArticle.Product.UId,
                   Unit = a.SellFactorArticle.UserUnit?.Name ?? a.SellFactorArticle.Unit.Name,
                   Cat = a.SellFactorArticle.Product.Cat.Name,
                   Desc = a.SellFactorArticle.Desc,
               }));
        // The report is rendered before the viewer is shown.
        r.RenderWithWpf(true);
        r.ShowWithWpf();
    }

    private void RemoveFactor(WarehouseFactorDto obj)
    {
        if (obj == null) return;
        // Only warehouses not open to all users are checked. The current user, ConstValues.User,
        // must appear in each such warehouse's access list. The first warehouse without a match
        // shows a warning naming it and aborts before any confirmation is asked. A warehouse used
        // by several articles is checked once per article.
        if (obj.WarehouseFactor.WarehouseFactorArticles.Any(a => !a.Warehouse.HasAccessForAllUsers))
            foreach (var warehouse in obj
                          .WarehouseFactor.WarehouseFactorArticles.Select(a => a.Warehouse)
                          .Where(a => !a.HasAccessForAllUsers))
                if (!warehouse.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id))
                {
                    dialogService.ShowMessageDialog("هشدار", "شما دسترسی کار با انبار " + warehouse.Name + " را ندارید");
                    return;
                }

        // Deletion happens only inside this callback when Yes is chosen; any other button leaves
        // everything unchanged.
        dialogService.ShowMessageDialog("هشدار", $"آیا از حذف فاکتور {obj.WarehouseFactor.UId} اطمینان دارید؟", DialogButtons.YesNo,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // The accounting doc is removed first, then the factor through the sell
                    // service, and finally the row in the bound list, so the view updates without
                    // a reload.
                    accountService.RemoveWarehouseFactorDoc(obj.WarehouseFactor);
                    sellService.RemoveWarehouseFactor(obj.WarehouseFactor);
                    WarehouseFactors.Remove(obj);
                }
            });
    }
    private void EditFactor(WarehouseFactorDto obj)
    {
        if (obj == null) return;
        var param = new NavigationParameters { { "factor", obj.WarehouseFactor } };
        // Passes the underlying entity, not the DTO, under the key factor.
        regionManager.RequestNavigate("ContentRegion", "WarehouseFactorView", r => r.Result.GetValueOrDefault(), param);
    }

    private void AddFactor()
    {
        // Unlike EditFactor, no parameters are passed, so the target view gets no factor.
        regionManager.RequestNavigate("ContentRegion", "WarehouseFactorView");
    }
    public override bool IsRepeat => false;

    public ObservableCollection<WarehouseFactorDto> WarehouseFactors { get; set; } = new ObservableCollection<WarehouseFactorDto>();
    /// <summary>
    /// Returning true lets Prism reuse this instance for each navigation to the view, which is why
    /// isLoaded persists between visits.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public void OnNavigatedFrom(NavigationContext navigationContext)
    { }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (isLoaded) return;
        await GetWarehouseFactors();
    }

    private async Task GetWarehouseFactors()
    {
        // An empty SellFactorFindRequest is passed, with no filter values set here.
        var warehouseFactors = await sellService.GetAllWarehouseFactors(new SellFactorFindRequest());
        // Clear and AddRange run through the application dispatcher. Clearing first makes a
        // refresh replace the rows rather than append to them.
        Application.Current.Dispatcher.Invoke(() =>
        {
            WarehouseFactors.Clear();
            WarehouseFactors.AddRange(warehouseFactors);
        });
        // Set only after the list is filled, so a failed fetch leaves it false and the next
        // navigation tries again.
        isLoaded = true;
    }
}
