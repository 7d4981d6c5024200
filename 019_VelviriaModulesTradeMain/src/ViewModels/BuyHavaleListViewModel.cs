/*
 * Lists buy factors in the Havale status and offers commands to add, edit, remove and print them.
 * Refresh awaits the buy service and refills the bound BuyFactors collection. Add and edit both
 * navigate ContentRegion to BuyHavaleView, and edit also passes the factor under "factor". Print
 * fills the WarehouseFactor report template with header variables and one row per factor article,
 * then opens it in a WPF viewer. Remove asks for confirmation, and the local list changes only
 * after the service call.
 */
namespace Velviria.Modules.Trade.Main.ViewModels;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using Data.Service.Contracts;
using Velviria.Libs.Core.Helpers;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Dtos;
using Velviria.Models.Enums.Entities;
using Stimulsoft.Report;

class BuyHavaleListViewModel : ViewModelBase, INavigationAware
{
    private readonly IBuyService buyService;
    private readonly IRegionManager regionManager;
    private readonly IDialogService dialogService;
    public BuyHavaleListViewModel(IBuyService buyService, IRegionManager regionManager, IDialogService dialogService)
    {
        Title = "لیست حواله های خرید تکمیل نشده";
        this.buyService = buyService;
        this.regionManager = regionManager;
        this.dialogService = dialogService;
        RefreshCommand = new DelegateCommand(Refresh);
        AddFactorCommand = new DelegateCommand(AddFactor);
        EditFactorCommand = new DelegateCommand<BuyFactorDto>(EditFactor);
        RemoveFactorCommand = new DelegateCommand<BuyFactorDto>(RemoveFactor);
        PrintCommand = new DelegateCommand<BuyFactorDto>(Print);
    }

    private void Print(BuyFactorDto obj)
    {
        if (obj == null)
            return;
        // This is a relative path, so it is resolved against the process's current working
        // directory.
        var FilePath = "Reports/WarehouseFactor.mrt";

        StiReport report = new StiReport();
        report.Load(FilePath);
        // The null-conditional chain prints an empty DocUId when the factor has no doc reference
        // or document. UId and User are read without such guards.
        report.Dictionary.Variables["DocUId"].Value = obj.BuyFactor?.DocReference?.Doc?.UId.ToString() ?? "";
        report.Dictionary.Variables["Date"].Value = obj.Date;
        report.Dictionary.Variables["UId"].Value = obj.BuyFactor.UId.ToString();
        report.Dictionary.Variables["Person"].Value = obj.BuyFactor?.Customer?.Name ??"";
        report.Dictionary.Variables["User"].Value = obj.BuyFactor.User.Name;
        report.Dictionary.Variables["Title"].Value = "حواله خرید";
        // Each article is copied field by field into a new BuyFactorArticle wrapped in a
        // BuyArticleDto, and that DTO's UnitQuantity becomes the row Quantity. Rows are then
        // projected to an anonymous type whose property names the report's Items source reads.
        // Unit uses the user unit's name when UserUnit is set and the base unit's name otherwise.
        report.RegBusinessObject("Items", obj.BuyFactor.BuyFactorArticles.Select(a => new BuyArticleDto
        {
            BuyFactorArticle = new()
            {
                Warehouse = a.Warehouse,
                Unit = a.Unit,
                FinalPrice = a.FinalPrice,
                BuyFactorId = a.BuyFactorId,
                Row = a.Row,
                Quantity = a.Quantity,
                Product = a.Product,
                ProductId = a.ProductId,
                Price = a.Price,
                Desc = a.Desc,
                WarehouseId = a.WarehouseId,
                UnitId = a.UnitId,
                UserUnit = a.UserUnit,
                UserUnitId = a.UserUnitId,
            }
        }).Select(a => new
        {
            ShName = a.BuyFactorArticle.Product.Name,
            Quantity = a.UnitQuantity,
            ShCode = a.BuyFactorArticle.Product.UId,
            Unit = a.BuyFactorArticle.UserUnit?.Name ?? a.BuyFactorArticle.Unit.Name,
            GroupName = a.BuyFactorArticle.Product.Cat.Name,
            Desc = a.BuyFactorArticle.Desc
        }));
        // Rendering first means the viewer opened by ShowWithWpf has pages to display.
        report.RenderWithWpf();
        report.ShowWithWpf();
    }

    #region Bind Props

    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand AddFactorCommand { get; set; }
    public DelegateCommand<BuyFactorDto> EditFactorCommand { get; set; }
    public DelegateCommand<BuyFactorDto> RemoveFactorCommand { get; set; }
    public DelegateCommand<BuyFactorDto> PrintCommand { get; set; }

    private BuyFactorDto buyFactor;

    public BuyFactorDto BuyFactor
    {
        get => buyFactor;
        set => SetProperty(ref buyFactor, value);
    }

    public ObservableCollection<BuyFactorDto> BuyFactors { get; set; } = new();

    #endregion

    #region Commands/Methods

    private void RemoveFactor(BuyFactorDto obj)
    {
        if (obj == null)
            return;
        // The prompt shows the factor's UId, and nothing is removed unless the dialog returns Yes.
        dialogService.ShowMessageDialog("هشدار", $"آیا از حذف فاکتور {obj.BuyFactor.UId} اطمینان دارید؟", r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                // The service removal runs before the row is dropped, so an exception there leaves
                // the row visible.
                buyService.RemoveBuyFactor(obj.BuyFactor);
                BuyFactors.Remove(obj);
            }
        });
    }

    private void EditFactor(BuyFactorDto obj)
    {
        if (obj == null)
            return;
        var nps = new NavigationParameters
        {
            { "factor", obj.BuyFactor }
        };
        // BuyHavaleView receives the selected factor's BuyFactor under the "factor" key.
        regionManager.RequestNavigate("ContentRegion", "BuyHavaleView", nps);
    }
    private void AddFactor()
    {
        // No parameters are passed, so the target view gets no "factor" entry.
        regionManager.RequestNavigate("ContentRegion", "BuyHavaleView");
    }

    private async void Refresh()
    {
        // The list is cleared before the await, so it stays empty while the query runs. The query
        // is always Status = Havale.
        BuyFactors.Clear();
        BuyFactors.AddRange(await buyService.GetAllBuyFactors(new SellFactorFindRequest() { Status = SellFactorStatuses.Havale }));
    }
    #endregion

    public override bool IsRepeat => false;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning true lets Prism reuse this instance instead of creating a new one.
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }
}
