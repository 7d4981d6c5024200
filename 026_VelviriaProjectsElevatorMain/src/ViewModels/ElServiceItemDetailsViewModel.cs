/*
 * A dialog view model for editing the product lines and the new description of one service item.
 * When the dialog opens, OnDialogOpened reads the "serviceItem" parameter and builds the customer
 * and contract from it. It then loads warehouses, the customer's service history and the product
 * catalogue, and turns the item's existing products into numbered sell-factor articles. The user
 * picks a product, a warehouse and a quantity, and AddNewProduct appends another article built
 * from the price and unit that the Product setter filled in. Submit closes the dialog with Yes and
 * passes the articles and description back to whoever opened it.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Velviria.Models.Base;

namespace Velviria.Projects.Elevator.Main.ViewModels
{
    class ElServiceItemDetailsViewModel : BindableBase, IDialogAware
    {
        private CustomerDto? customer;
        private bool hasActiveContract;
        private ContractDto? contract;
        private string? newDescription;
        private string? unitName;

        private readonly IElevatorService service;
        private readonly ISharedTradeServices tradeService;
        private readonly IDialogService dialogService;
        private TrWarehouses? warehouse;
        private decimal price;
        private ServiceItemDto? serviceItem;

        public decimal Price { get => price; set => SetProperty( ref price , value ); }
        public TrWarehouses? Warehouse { get => warehouse; set => SetProperty( ref warehouse , value ); }
        public string? UnitName { get => unitName; set => SetProperty( ref unitName , value ); }

        private decimal quantity;
        public decimal Quantity { get => quantity; set => SetProperty( ref quantity , value ); }

        private ProductDto? product;
        public ProductDto? Product
        {
            get => product;
            set
            {
                // Setting Product also refreshes UnitName and Price. Price takes the first entry
                // of SellPrices, or 0 when there are no prices or the product is cleared. The
                // price stays editable afterwards, because AddNewProduct reads Price and not the
                // product's price list.
                SetProperty( ref product , value );
                this.UnitName = value?.Product?.BaseUnit?.Name;
                this.Price = Product?.SellPrices?.ToList().FirstOrDefault()?.Price ?? 0;
            }
        }

        public string? NewDescription { get => newDescription; set => SetProperty( ref newDescription , value ); }

        public ContractDto? Contract { get => contract; set => SetProperty( ref contract , value ); }

        public bool HasActiveContract { get => hasActiveContract; set => SetProperty( ref hasActiveContract , value ); }

        public CustomerDto? Customer { get => customer; set => SetProperty( ref customer , value ); }
        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();
        public ObservableCollection<ProductDto> Products { get; set; } = new();

        public ObservableCollection<SellArticleDto> ProductArticles { get; set; } = new();
        public ObservableCollection<CustomerServiceArticleDto> CustomerServices { get; set; } = new();
        public DelegateCommand AddNewProductCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }


        public ElServiceItemDetailsViewModel( IElevatorService service , ISharedTradeServices tradeService , IDialogService dialogService )
        {
            AddNewProductCommand = new DelegateCommand( AddNewProduct );
            SubmitCommand = new DelegateCommand( Submit );
            this.service = service;
            this.tradeService = tradeService;
            this.dialogService = dialogService;
        }

        private void Submit()
        {
            // The caller receives the bare TrSellFactorArticles, not the SellArticleDto wrappers.
            // They come under the key "ProductArticles", and the description comes under
            // "NewDescription".
            var param = new DialogParameters
            {
                { "ProductArticles", ProductArticles.Select( a => a.SellFactorArticle ).ToList() },
                { "NewDescription", NewDescription },
            };
            RequestClose( new DialogResult( ButtonResult.Yes , param ) );
        }

        private void AddNewProduct()
        {
            // A product, a warehouse and a quantity above zero are all required. If any is
            // missing, a warning dialog is shown and nothing is added.
            if ( Product == null || Quantity <= 0 || Warehouse == null )
            {
                dialogService.ShowMessageDialog( "هشدار" , "لطفا مقادیر خواسته شده را تکمیل کنید" );
            }
            else
            {
                // The line total is computed once, at the moment of adding. For example, a price
                // of 150 and a quantity of 2.5 give 375.
                var total = Price * Quantity;
                // Row is the current count plus one. Loaded rows are numbered 1..n, so new lines
                // continue that sequence, for example 4 when three are present. Both the unit and
                // the user unit are set to the product's base unit.
                this.ProductArticles.Add( new SellArticleDto()
                {
                    SellFactorArticle = new TrSellFactorArticles()
                    {
                        Price = Price ,
                        ProductId = ( Product ?? throw new Exception( "product is null" ) ).Product.Id ,
                        Quantity = Quantity ,
                        Row = this.ProductArticles.Count + 1 ,
                        TotalPrice = total ,
                        UnitId = Product.Product.BaseUnit.Id ,
                        UserUnitId = Product.Product.BaseUnit.Id ,
                        WarehouseId = this.Warehouse.Id ,
                        Product = this.Product.Product ,
                        Warehouse = this.Warehouse ,
                    }
                } );
                // Clearing Product through its setter also resets UnitName to null and Price to 0,
                // ready for the next line. Warehouse is left selected on purpose so several lines
                // can share it.
                this.Product = null;
                this.Quantity = 0;
            }
        }

        public string Title { get => "مدیریت سرویس مشتری"; }
        public event Action<IDialogResult>? RequestClose;

        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
            return;
        }

        /// <summary>
        /// The handler is async void, so the dialog appears before the data arrives and the lists
        /// fill in as each await completes. Steps run in order: read the parameter, build the
        /// customer, load warehouses, set the contract, load service history, load products, load
        /// existing lines, set the description.
        /// </summary>
        public async void OnDialogOpened( IDialogParameters parameters )
        {
            this.serviceItem = parameters.GetValue<ServiceItemDto>( "serviceItem" );
            this.Customer = new CustomerDto( serviceItem.Customer );

            Warehouses.AddRange( ( await tradeService.GetWarehouses() ).Result );

            if ( serviceItem.ActiveContract != null )
            {
                Contract = new ContractDto( serviceItem.ActiveContract );
            }

            // HasActiveContract is true only when the item carried an active contract, since
            // Contract is set nowhere else in this class.
            this.HasActiveContract = Contract != null;
            var articles = await service.GetCustomerServiceArticles( Customer.Item.Id );
            if ( articles != null && articles.Any() )
            {
                // History entries are numbered from 1 by their position in the reply.
                this.CustomerServices.AddRange( articles.Select( ( a , i ) => new CustomerServiceArticleDto( a , i + 1 ) ) );
            }

            var products = await tradeService.GetSimpleProducts();
            this.Products.AddRange( products.Select( a => new ProductDto() { Product = a } ) );
            if ( serviceItem.Products != null && serviceItem.Products.Any() )
            {
                // Existing products are mapped into the same shape that AddNewProduct builds, with
                // rows numbered 1..n by position. TotalPrice is copied from the stored line rather
                // than recomputed from price times quantity.
                this.ProductArticles.AddRange( serviceItem.Products.Select( ( a , i ) => new SellArticleDto()
                {
                    SellFactorArticle = new TrSellFactorArticles()
                    {
                        Price = a.Item.Price ,
                        ProductId = ( a.Item.Product ?? throw new Exception( "product is null" ) ).Id ,
                        Quantity = a.Item.Quantity ,
                        Row = i + 1 ,
                        TotalPrice = a.TotalPrice ,
                        UnitId = a.Item.Product.BaseUnit.Id ,
                        UserUnitId = a.Item.Product.BaseUnit.Id ,
                        Product = a.Item.Product ,
                        Warehouse = a.Item.Warehouse ,
                        WarehouseId = a.Item.Warehouse.Id ,
                    }
                } ) );
            }
            this.NewDescription = serviceItem.NewDesc;
        }
    }
}
