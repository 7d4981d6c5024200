/*
 * Loads warehouses, units and first-period stock rows for either every warehouse or the selected
 * one, and lets the user add, edit and remove those rows before saving them. The rows are fetched
 * on a separate thread and the results are handed back to the UI dispatcher. Every change is
 * recorded in a new, updated or removed list, and Submit sends all three lists in one service
 * call. Finalizing turns the selected warehouse's rows into a buy factor, posts an account
 * document and stores a warehouse FP status. After that, the add, edit, remove, submit and
 * finalize handlers refuse to act for that warehouse and the current SaleMali.
 */
using Velviria.Libs.Core.Extensions;
using System.Windows;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Modules.Trade.Data.Events;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    /// <summary>
    /// ViewModel for the FPMojudi view
    /// </summary>
    internal class FPMojudiViewModel : ViewModelBase, INavigationAware
    {
        private FPMojudiDto fPMojudi;
        /// <summary>
        /// Starts as true to match OnNavigatedTo, which first loads rows with a null warehouse id,
        /// meaning rows for every warehouse.
        /// </summary>
        private bool allWarehouses = true;
        private readonly IWarehouseService warehouseService;
        private readonly IDialogService dialogService;
        private readonly IProductService productService;
        private readonly IEventAggregator eventAggregator;
        private readonly ISharedFloatService floatService;
        private readonly IBuyService buyService;
        private readonly ISharedAccountService accountService;
        public DelegateCommand FinilizeFPCommand { get; set; }

        /// <summary>
        /// Filled in OnNavigatedTo and passed to the article dialog as "units". It stays null until
        /// that load completes.
        /// </summary>
        IEnumerable<TrUnits> units;

        /// <summary>
        /// Gets and sets whether to filter results by warehouse or not. when set, current selected warehouse will be discarded and filter will be applied to all warehouses.
        /// </summary>
        public bool AllWarehouses
        {
            get => allWarehouses;
            set
            {
                SetProperty(ref allWarehouses, value);
                // When true, a null id loads rows across every warehouse. When false, it reloads
                // for the selected warehouse, whose id is also null if nothing is selected.
                GetMojudis(value ? default : Warehouse?.Id);
            }
        }

        /// <summary>
        /// Gets and sets selected warehouse for filtering
        /// </summary>
        public TrWarehouses Warehouse
        {
            get => warehouse;
            set
            {
                SetProperty(ref warehouse, value);
                // Setting null leaves the current rows as they are. Any other value clears them
                // and reloads for that warehouse id.
                if (value != null)
                {
                    FPMojudis.Clear();
                    GetMojudis(value.Id);
                }
            }
        }




        /// <summary>
        /// Represents FPModudi row data
        /// </summary>
        public FPMojudiDto FPMojudi
        {
            get { return fPMojudi; }
            set
            {
                SetProperty(ref fPMojudi, value);
            }
        }

        /// <summary>
        /// List of FPModudis
        /// </summary>
        public ObservableCollection<FPMojudiDto> FPMojudis { get; set; } = [];

        /// <summary>
        /// All warehouses list
        /// </summary>
        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = [];

        /// <summary>
        /// Command to add new product to firstPeriod
        /// </summary>
        public DelegateCommand AddProductCommand { get; set; }
        /// <summary>
        /// Command to Submit
        /// </summary>
        public DelegateCommand SubmitCommand { get; set; }

        public DelegateCommand<FPMojudiDto> EditCommand { get; set; }

        public DelegateCommand<FPMojudiDto> RemoveCommand { get; set; }

        /// <summary>
        /// These three lists hold pending changes. They grow until Submit's UpdateWarehouseFPMojudi
        /// call completes and are cleared only after that call returns.
        /// </summary>
        List<TrFPMojudi> updatedItems = [];
        List<TrFPMojudi> removedItems = [];
        List<TrFPMojudi> newItems = [];
        /// <summary>
        /// Cache of finalized warehouse and SaleMali pairs used by every guard. GetMojudis appends
        /// the service result on each call, and GenerateBuyFactor appends each new status.
        /// </summary>
        List<TrWarehouseFPStatuses> TrWarehouseFPStatuses = [];

        TrWarehouses warehouse;
        /// <summary>
        /// The id of the most recent load request. A background result whose id differs from it is
        /// discarded, so only the latest request fills the list.
        /// </summary>
        int? requestedWarehouseId;
        /// <summary>
        /// True only while the dialog opened by AddProduct is showing, so AddBuyArticleEvent
        /// messages from other sources are ignored.
        /// </summary>
        bool awaitingArticle;

        public override bool IsRepeat => true;
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for navigation, so OnNavigatedTo runs
            // again on the same object.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// Runs in order: warehouses, then units, then rows for every warehouse. Each call appends
        /// the warehouses to the existing collection.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            var warehouses = await warehouseService.GetWarehouses();
            Warehouses.AddRange(warehouses.Payload);

            units = (await productService.GetUnits()).Payload;
            GetMojudis(default);
        }

        /// <summary>
        /// The statuses are awaited before the thread starts, so the guards can use them once the
        /// rows appear. For example, if warehouse 3 is requested and then all warehouses,
        /// requestedWarehouseId becomes null and the later result for 3 is dropped.
        /// </summary>
        async void GetMojudis(int? warehouseId = default)
        {
            requestedWarehouseId = warehouseId;
            FPMojudis.Clear();
            TrWarehouseFPStatuses.AddRange(await warehouseService.GetWarehouseFPStatuses());

            // GetFPMojudi is called synchronously, so it runs on its own thread to keep the UI
            // thread free.
            Thread thread = new Thread(() =>
            {
                RunBackgroundInitializations(warehouseId);
            });
            thread.Start();
        }

        private void RunBackgroundInitializations(int? warehouseId)
        {
            IEnumerable<TrFPMojudi> mojudis;
            try
            {
                mojudis = warehouseService.GetFPMojudi(warehouseId).Payload;
            }
            catch (Exception)
            {
                // Dialogs and the bound collection belong to the UI thread, so both the error path
                // and the result path go through Dispatcher.Invoke.
                Application.Current.Dispatcher.Invoke(() => dialogService.ShowMessageDialog("هشدار", "خطا در بارگذاری موجودی اول دوره"));
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                // This check runs on the UI thread, the same thread that sets
                // requestedWarehouseId, so it compares against the newest request.
                if (warehouseId != requestedWarehouseId)
                    return;
                // Clears again so the fetched rows replace the contents instead of appending. Rows
                // added while the load was running are removed here too.
                FPMojudis.Clear();
                FPMojudis.AddRange(mojudis.Select(a => new FPMojudiDto
                {
                    FPMojudi = a
                }));
            });
        }



        /// <summary>
        /// Constructor
        /// </summary>
        public FPMojudiViewModel(
            IWarehouseService warehouseService,
            IDialogService dialogService,
            IProductService productService,
            IEventAggregator eventAggregator,
            ISharedFloatService floatService,
            IBuyService buyService,
            ISharedAccountService accountService)
        {
            Title = "موجودی اول دوره";
            this.warehouseService = warehouseService;
            this.dialogService = dialogService;
            this.productService = productService;
            this.eventAggregator = eventAggregator;
            this.floatService = floatService;
            this.buyService = buyService;
            this.accountService = accountService;

            AddProductCommand = new DelegateCommand(AddProduct);
            EditCommand = new DelegateCommand<FPMojudiDto>(Edit);
            RemoveCommand = new DelegateCommand<FPMojudiDto>(Remove);
            FinilizeFPCommand = new DelegateCommand(FinalizeFP);

            eventAggregator.GetEvent<AddBuyArticleEvent>().Subscribe(HandleAddArticle);
            eventAggregator.GetEvent<AddFPMojudiEvent>().Subscribe(HandleAddMojudi);

            SubmitCommand = new DelegateCommand(Submit);
        }



        /// <summary>
        /// The checks run in order: a warehouse is selected, it has at least one row, and it is not
        /// yet finalized for the current SaleMali. The confirmation dialog appears only after all
        /// three pass.
        /// </summary>
        private void FinalizeFP()
        {
            if (Warehouse == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ انباری انتخاب نشده است");
                return;
            }

            // FPMojudis can hold rows from several warehouses when AllWarehouses is on, so only
            // rows of the selected warehouse count.
            if (!FPMojudis.Any(a => a.FPMojudi.WarehouseId == Warehouse.Id))
            {
                dialogService.ShowMessageDialog("هشدار", "موجودی اول دوره نمی تواند بدون ردیف باشد");
                return;
            }

            if (TrWarehouseFPStatuses.Any(a => a.WarehouseId == Warehouse.Id && a.SaleMaliId == ConstValues.SaleMali.Id))
            {
                dialogService.ShowMessageDialog("هشدار", "برای این فاکتور و سال مالی، قبلا نهایی سازی انجام شده است");
                return;
            }

            dialogService.ShowMessageDialog("هشدار", "با نهایی سازی موجودی اول دوره و تبدیل به قبض خرید، دیگر امکان ویرایش اول دوره برای این انبار وجود نخواهد داشت. از این عملیات اطمینان دارید؟", MessageButton.OKCancel, async r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    await GenerateBuyFactor(FPMojudis.Where(a => a.FPMojudi.WarehouseId == Warehouse.Id).Select(a => a.FPMojudi));
                }
            });
        }

        /// <summary>
        /// Each row becomes one article whose TotalPrice and FinalPrice are both Price times
        /// Quantity, so price 1500 and quantity 4 give 6000. UnitId reads Product.BaseUnitId, so
        /// every row needs its Product loaded. items.First() needs at least one row, which
        /// FinalizeFP ensures before calling.
        /// </summary>
        async Task<TrBuyFactors> GenerateBuyFactor(IEnumerable<TrFPMojudi> items)
        {
            var articles = new List<TrBuyFactorArticles>();

            foreach (var mojudi in items)
            {
                articles.Add(new TrBuyFactorArticles
                {
                    FinalPrice = mojudi.Price * mojudi.Quantity,
                    Quantity = mojudi.Quantity,
                    Price = mojudi.Price,
                    ProductId = mojudi.ProductId,
                    TotalPrice = mojudi.Price * mojudi.Quantity,
                    UnitId = mojudi.Product.BaseUnitId,
                    WarehouseId = mojudi.WarehouseId,
                    UserUnitId = mojudi.Product.BaseUnitId
                });
            }

            // The date is the SaleMali start when it is set, otherwise the current time. The
            // customer comes from the float service's system person.
            var buyFactor = new TrBuyFactors
            {
                BuyFactorArticles = articles,
                CustomerId = floatService.GetSystemPerson().FloatItemId,
                Date = ConstValues.SaleMali.From ?? DateTime.Now,
                FactorType = FactorTypes.POS,
                UId = buyService.GetLatestBuyFactorUId(),
                IsFormal = true,
                UserId = ConstValues.User.Id,
                SaleMaliId = ConstValues.SaleMali.Id
            };

            // The insert result replaces the local object, and buyFactor.Id from it is used for
            // the FP status below.
            buyFactor = buyService.InsertBuyFactor(buyFactor);

            // The document is posted against the account chosen for
            // SelectedAccountTypes.POSFloatAccount, with an empty list of extra float articles.
            var selectedAccount = accountService.GetSelectedAccount(SelectedAccountTypes.POSFloatAccount).Payload;
            await accountService.AddBuyDoc(buyFactor, selectedAccount, new List<FloatDocArticles>());
            var fpStatus = new TrWarehouseFPStatuses
            {
                BuyFactorId = buyFactor.Id,
                SaleMaliId = ConstValues.SaleMali.Id,
                WarehouseId = items.First().WarehouseId
            };
            var result = await warehouseService.InsertWarehouseFPStatus(fpStatus);

            // Adding the stored status to the cache makes the guards block this warehouse right
            // away, with no reload.
            TrWarehouseFPStatuses.Add(result);

            return buyFactor;
        }



        /// <summary>
        /// Needs both a row and a selected warehouse. The finalized check uses the row's own
        /// warehouse, not the selected one.
        /// </summary>
        private void Remove(FPMojudiDto obj)
        {
            if (obj == null)
                return;

            if (Warehouse == null)
                return;

            if (TrWarehouseFPStatuses.Any(a => a.WarehouseId == obj.FPMojudi.WarehouseId && a.SaleMaliId == ConstValues.SaleMali.Id))
            {
                dialogService.ShowMessageDialog("هشدار", "موجودی اولیه این انبار نهایی شده است و امکان ویرایش وجود ندارد");
                return;
            }
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این محصول اطمینان دارید؟", MessageButton.OKCancel, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // The row is dropped from the view and queued for deletion only when the user
                    // confirms. Nothing is sent until Submit.
                    FPMojudis.Remove(obj);
                    removedItems.Add(obj.FPMojudi);
                }
            });
        }
        /// <summary>
        /// Sends the row to the shared article dialog as a buy article in the product's base unit,
        /// with isEdit set. It passes the current rows as a new list.
        /// </summary>
        private void Edit(FPMojudiDto obj)
        { 
            if (obj == null)
                return;

            if (Warehouse == null)
                return;

            if (TrWarehouseFPStatuses.Any(a => a.WarehouseId == obj.FPMojudi.WarehouseId && a.SaleMaliId == ConstValues.SaleMali.Id))
            {
                dialogService.ShowMessageDialog("هشدار", "موجودی اولیه این انبار نهایی شده است و امکان ویرایش وجود ندارد");
                return;
            }

            IDialogParameters param = new DialogParameters
            {
                { "defaultWarehouse", Warehouse},
                { "isFP" , true},
                {"isEdit", true },
                {"units", units },
                {"side", PriceSides.Buy },
                {
                    "article",
                    new TrBuyFactorArticles
                    {
                        FinalPrice = obj.FPMojudi.Price,
                        Product = obj.FPMojudi.Product,
                        ProductId = obj.FPMojudi.ProductId,
                        Price = obj.FPMojudi.Price,
                        Quantity = obj.FPMojudi.Quantity,
                        Unit = obj.FPMojudi.Product.BaseUnit,
                        Warehouse = obj.FPMojudi.Warehouse,
                        WarehouseId = obj.FPMojudi.WarehouseId,
                    }
                },
                {"warehouses", Warehouses },
                { "mojudis", FPMojudis.Select(a => a.FPMojudi).ToList() },
                { "eventSource", BuyArticleDto.EventSources.FPMojudi }
            };
            dialogService.ShowDialog("AddFactorArticleDView", param, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    var editedArticle = r.Parameters.GetValue<TrBuyFactorArticles>("editedArticle");

                    // Copies only Quantity and Price from "editedArticle" into the same entity the
                    // row holds, then queues that entity as updated.
                    obj.FPMojudi.Quantity = editedArticle.Quantity;
                    obj.FPMojudi.Price = editedArticle.Price;
                    FPMojudis.NotifyItemUpdated(obj, obj);
                    updatedItems.Add(obj.FPMojudi);
                }
            }
            );
        }

        /// <summary>
        /// A row whose Product.Id equals the incoming ProductId is replaced, whatever its
        /// warehouse. For example, if product 7 is already listed, that row is removed and the new
        /// one added. Single throws if more than one row matches. The replaced row is not queued in
        /// removedItems.
        /// </summary>
        private void HandleAddMojudi(IEnumerable<TrFPMojudi> obj)
        {
            foreach (var item in obj)
            {
                if (FPMojudis.Any(a => a.FPMojudi.Product.Id == item.ProductId))
                {
                    FPMojudis.Remove(FPMojudis.Single(a => a.FPMojudi.Product.Id == item.ProductId));
                }

                FPMojudis.Add(new FPMojudiDto
                {
                    FPMojudi = item
                });
                // Each incoming item is queued as new, whether or not it replaced a row.
                newItems.Add(item);
            }

        }

        /// <summary>
        /// Refuses an empty list, a missing selection, or a warehouse that is already finalized. It
        /// then sends all pending changes in one call and clears the lists only after that call
        /// returns, so a failed call keeps them.
        /// </summary>
        private async void Submit()
        {
            if (FPMojudis.Count == 0)
            {
                dialogService.ShowMessageDialog("هشدار", "لیست موجودی نمی تواند خالی باشد");
                return;
            }

            if (Warehouse == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ انباری انتخاب نشده است");
                return;
            }

            if (TrWarehouseFPStatuses.Any(a => a.WarehouseId == Warehouse.Id && a.SaleMaliId == ConstValues.SaleMali.Id))
            {
                dialogService.ShowMessageDialog("هشدار", "موجودی اولیه این انبار نهایی شده است و امکان ویرایش وجود ندارد");
                return;
            }
            await warehouseService.UpdateWarehouseFPMojudi(newItems, updatedItems, removedItems);
            newItems.Clear();
            updatedItems.Clear();
            removedItems.Clear();
            dialogService.ShowMessageDialog("پیغام", "موجودی اول دوره با موفقیت بروز رسانی شد");
        }

        /// <summary>
        /// Turns an article from the dialog into a new row and queues it, but only while
        /// AddProduct's dialog is open. The price, quantity, product and warehouse are copied from
        /// the article.
        /// </summary>
        private void HandleAddArticle(BuyArticleDto obj)
        {
            if (!awaitingArticle)
                return;
            var fpMojudi = new TrFPMojudi
            {
                Price = obj.BuyFactorArticle.Price,
                Product = obj.BuyFactorArticle.Product,
                ProductId = obj.BuyFactorArticle.ProductId,
                Warehouse = obj.BuyFactorArticle.Warehouse,
                Quantity = obj.BuyFactorArticle.Quantity,
                WarehouseId = obj.BuyFactorArticle.WarehouseId
            };
            FPMojudis.Add(new FPMojudiDto
            {
                FPMojudi = fpMojudi
            });

            newItems.Add(fpMojudi);
        }

        /// <summary>
        /// Does nothing without a selected warehouse. It passes the current rows as a new list
        /// under "mojudis".
        /// </summary>
        private void AddProduct()
        {
            if (Warehouse == null)
                return;

            if (TrWarehouseFPStatuses.Any(a => a.WarehouseId == Warehouse.Id && a.SaleMaliId == ConstValues.SaleMali.Id))
            {
                dialogService.ShowMessageDialog("هشدار", "موجودی اولیه این انبار نهایی شده است و امکان ویرایش وجود ندارد");
                return;
            }


            IDialogParameters currentParam = new DialogParameters
            {
                { "defaultWarehouse", Warehouse},
                { "isFP" , true},
                {"units", units },
                { "warehouses", Warehouses },
                { "mojudis", FPMojudis.Select(a => a.FPMojudi).ToList() },
                {"eventSource", BuyArticleDto.EventSources.FPMojudi }
            };
            // Added rows arrive through AddBuyArticleEvent or AddFPMojudiEvent, so the callback
            // only ends the wait for rows.
            awaitingArticle = true;
            dialogService.ShowDialog("AddFactorArticleDView", currentParam, r =>
            {
                // Runs for any dialog result, including cancel, so no later event adds rows.
                awaitingArticle = false;
            });
        }
    }
}
