/*
 * A Prism dialog view model that builds a list of accessory lines from the products handed in on
 * open, then returns them as warehouse article records. OnDialogOpened fills Products and stores
 * the factor number that each returned description embeds. IncreaseProduct and DecreaseProduct
 * keep one line per ProductId and adjust its quantity and prices by one unit price. Submit maps
 * every line to a TrWarehouseFactorArticles and closes the dialog with ButtonResult.Yes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class CashAccessoryDViewModel : BindableBase, IDialogAware
{
    public SellArticleDto Accessory { get; set; }

    /// <summary>
    /// The selected lines, numbered by Row from 1 with no gaps; Quantity, TotalPrice and FinalPrice
    /// always change together.
    /// </summary>
    public ObservableCollection<SellArticleDto> Accessories { get; set; } = new();
    public ObservableCollection<TrProducts> Products { get; set; } = new();


    public DelegateCommand<TrProducts> IncreaseProductCommand { get; set; }
    public DelegateCommand<SellArticleDto> DecreaseProductCommand { get; set; }

    public DelegateCommand SubmitCommand { get; set; }
    private readonly IDialogService dialogService;

    public CashAccessoryDViewModel(IDialogService dialogService)
    {
       
        IncreaseProductCommand = new DelegateCommand<TrProducts>(IncreaseProduct);
        DecreaseProductCommand = new DelegateCommand<SellArticleDto>(DecreaseProduct);
        SubmitCommand = new DelegateCommand(Submit);

        this.dialogService = dialogService;
    }


    private void Submit()
    {
        // Select is lazy, so the "accessories" value is a query that reads Accessories only when
        // the receiver enumerates it.
        var p = new DialogParameters {
            { "accessories", Accessories.Select(a => new TrWarehouseFactorArticles {
                Desc =  $"خروج {a.SellFactorArticle.Quantity } عدد {a.SellFactorArticle.Product.Name} بابت فاکتور شماره {factorUId}",
                ProductId = a.SellFactorArticle.ProductId,
                Quantity = a.SellFactorArticle.Quantity,
                UnitId = a.SellFactorArticle.Product.BaseUnitId,
                Row = a.SellFactorArticle.Row,
            })}
        };
        RequestClose.Invoke(new DialogResult(ButtonResult.Yes, p));
    }

    void DecreaseProduct(SellArticleDto? obj)
    {
        if (obj == null)
            return;

        // Lines are matched by ProductId rather than by reference, so any DTO for the same product
        // finds the stored line.
        var accessory = Accessories.FirstOrDefault(a => a.SellFactorArticle.ProductId == obj.SellFactorArticle.ProductId);

        if (accessory != null)
        {
            // At quantity 1 the line is removed rather than left at zero, and the rows are
            // renumbered; removing row 2 of rows 1, 2, 3 leaves rows 1 and 2.
            if (accessory.SellFactorArticle.Quantity == 1)
            {
                Accessories.Remove(accessory);

                FixRows();
            }
            else
            {

                accessory.SellFactorArticle.Quantity--;
                // One unit price comes off both totals; with Price 500 and quantity 3, TotalPrice
                // goes from 1500 to 1000.
                accessory.SellFactorArticle.TotalPrice -= accessory.SellFactorArticle.Price;
                accessory.SellFactorArticle.FinalPrice -= accessory.SellFactorArticle.Price;

                // The inner article is changed in place, so the DTO itself raises the change for
                // the binding.
                accessory.RaisePropertyChanged("SellFactorArticle");

                Accessories.NotifyItemUpdated(accessory, accessory);
            }
        }
    }


    private void FixRows()
    {
        // Rows are rewritten from the current list order, first item gets 1.
        for (int i = 0; i < Accessories.Count; i++)
        {
            Accessories[i].SellFactorArticle.Row = i + 1;
        }

        Accessories.Refresh();
    }

    void IncreaseProduct(TrProducts? obj)
    {
        if (obj == null) 
            return;

        var accessory = Accessories.FirstOrDefault(a => a.SellFactorArticle.ProductId == obj.Id);

        if (accessory == null)
        {
            // The new line takes Row Count + 1, read before the add, and the price of the first
            // ProductPrices entry, or 0 when there is none.
            Accessories.Add(new SellArticleDto
            {
                SellFactorArticle = new TrSellFactorArticles {   Product = obj, 
                    ProductId = obj.Id,
                    Quantity = 1,
                    Row = Accessories.Count + 1,
                    Price = obj.ProductPrices.FirstOrDefault()?.Price ??0 ,
                    TotalPrice = obj.ProductPrices.FirstOrDefault()?.Price ?? 0,
                    FinalPrice = obj.ProductPrices.FirstOrDefault()?.Price ?? 0,
                }
            });
            return;
        }

        accessory.SellFactorArticle.Quantity++;
        // Adding one unit raises both totals by Price, mirroring DecreaseProduct.
        accessory.SellFactorArticle.TotalPrice += accessory.SellFactorArticle.Price;
        accessory.SellFactorArticle.FinalPrice += accessory.SellFactorArticle.Price;

        accessory.RaisePropertyChanged("SellFactorArticle");

        Accessories.NotifyItemUpdated(accessory, accessory);
    }


    #region Header Menu

    public string Title { get; } = "ملزومات";

    public event Action<IDialogResult> RequestClose;


    #endregion
    #region Dialog

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    int factorUId;
    public void OnDialogOpened(IDialogParameters parameters)
    {
        Products.AddRange(parameters.GetValue<IEnumerable<TrProducts>>("products"));

        // This number appears in every description that Submit builds; until the dialog opens it
        // stays 0.
        factorUId = parameters.GetValue<int>("factorUId");
    }

    #endregion
}
