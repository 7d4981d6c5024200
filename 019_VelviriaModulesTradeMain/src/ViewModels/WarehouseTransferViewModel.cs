/*
 * Drives a form that records a move of goods from a source warehouse to a destination warehouse,
 * either as a new transfer or as an edit of a transfer passed in by navigation. OnNavigatedTo
 * loads units and warehouses once and can prefill the form from a given transfer. The add and edit
 * commands open the shared article dialog, and rows flagged with the Transfer source come back
 * into Articles through AddWarehouseTransferArticleEvent. Submit checks the rows, the warehouses,
 * the user's access, the date and the fiscal year. It then either updates the loaded transfer or
 * creates a new one priced with average costs and offers to print it. The isLoaded, isEdit and
 * isBusy flags decide which commands act and which save path runs.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Base;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Events;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class WarehouseTransferViewModel : ViewModelBase, INavigationAware
    {
        public TrWarehouses SourceWarehouse { get => sourceWarehouse; set => SetProperty(ref sourceWarehouse, value); }
        public TrWarehouses DestionationWarehouse { get => destinationWarehouse; set => SetProperty(ref destinationWarehouse, value); }

        /// <summary>
        /// Filled in OnNavigatedTo and handed as plain lists to the article dialog.
        /// </summary>
        public ObservableCollection<TrUnits> Units { get; set; } = new();
        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();
        /// <summary>
        /// The transfer's rows, each wrapping one TrWarehouseTransferArticles whose Row field holds
        /// its 1-based position.
        /// </summary>
        public ObservableCollection<WarehouseTransferArticleDto> Articles { get; set; } = new();

        public WarehouseTransferArticleDto Article { get => article; set => SetProperty(ref article, value); }

        /// <summary>
        /// When false, AddArticle and EditArticle return without opening the dialog.
        /// </summary>
        public bool AllowNewArticle { get => allowNewArticle; set => SetProperty(ref allowNewArticle, value); }

        public string Desc { get => desc; set => SetProperty(ref desc, value); }
        /// <summary>
        /// Number given to a new transfer. It is read from the service on first load, replaced by
        /// the transfer's own number in edit mode, and raised by one after each successful new
        /// save.
        /// </summary>
        public int UId { get => uId; set => SetProperty(ref uId, value); }
        /// <summary>
        /// Free text, parsed by Submit as a Persian date first and as a plain date second.
        /// </summary>
        public string Date { get => date; set => SetProperty(ref date, value); }
        public TrUnits Unit { get => unit; set => SetProperty(ref unit, value); }
        public TrPriceTypes PriceType { get => priceType; set => SetProperty(ref priceType, value); }

        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand AddArticleCommand { get; set; }
        public DelegateCommand EditArticleCommand { get; set; }
        public DelegateCommand<WarehouseTransferArticleDto> RemoveArticleCommand { get; set; }

        private bool locker = false;
        /// <summary>
        /// Chooses the update path in Submit. Only OnNavigatedTo sets it to true, and only when it
        /// receives a transfer without an isEdit key.
        /// </summary>
        private bool isEdit = false;
        /// <summary>
        /// Set at the end of the first OnNavigatedTo call. It stops the load block from running
        /// again, and AddArticle does nothing while it is still false.
        /// </summary>
        private bool isLoaded = false;
        private bool allowNewArticle = true;

        private int uId;
        private string date;
        private string desc;
        private TrUnits unit;
        private TrPriceTypes priceType;

        private WarehouseTransferArticleDto article;
        /// <summary>
        /// The transfer being edited. It is set only when navigation passes a "factor" parameter,
        /// and Submit reads it only when isEdit is true.
        /// </summary>
        private TrWarehouseTransfers editedFactor;
        private TrWarehouses sourceWarehouse;
        private TrWarehouses destinationWarehouse;

        private readonly ISellService sellService;
        private readonly IProductService productService;
        private readonly IWarehouseService warehouseService;
        private readonly ISharedAccountService accountService;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        private readonly ISharedFloatService floatService;
        private readonly IAvgPriceService avgPriceService;

        public WarehouseTransferViewModel(ISellService sellService, IProductService productService, IWarehouseService warehouseService,
            ISharedAccountService accountService, IDialogService dialogService, IEventAggregator eventAggregator, ISharedFloatService floatService, IAvgPriceService avgPriceService)
        {
            Title = "انتقال انبار";
            SubmitCommand = new DelegateCommand(Submit);
            AddArticleCommand = new DelegateCommand(AddArticle);
            EditArticleCommand = new DelegateCommand(EditArticle);
            RemoveArticleCommand = new DelegateCommand<WarehouseTransferArticleDto>(RemoveArticle);

            this.sellService = sellService;
            this.productService = productService;
            this.warehouseService = warehouseService;
            this.accountService = accountService;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            this.floatService = floatService;
            this.avgPriceService = avgPriceService;

            // Subscribing here means rows from the article dialog can arrive at any time after
            // construction, even before the first load has finished.
            eventAggregator.GetEvent<AddWarehouseTransferArticleEvent>().Subscribe(HandleArticleAdded);

            // Today's date in the current culture's short format, which Submit's plain-date
            // fallback can read if the Persian parse fails.
            Date = DateTime.Now.ToShortDateString();
        }

        /// <summary>
        /// The row is removed only after the user answers Yes, and the remaining rows are then
        /// renumbered.
        /// </summary>
        private void RemoveArticle(WarehouseTransferArticleDto obj)
        {
            if (obj == null)
                return;

            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این ردیف اطمینان دارید؟", ButtonDialog.YesNo, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    Articles.Remove(obj);
                    UpdateRows();

                }
            });
        }
        /// <summary>
        /// Rewrites each row's Row field to its position. For example, removing row 2 of 3 leaves
        /// the old row 3 numbered 2. The collection is then cleared and refilled, so bound views
        /// get collection-change notifications and show the new numbers.
        /// </summary>
        private void UpdateRows()
        {
            var articles = Articles.ToList();
            for (int i = 0; i < Articles.Count; i++)
            {
                articles[i].WarehouseTransferArticle.Row = i + 1;
            }
            Articles.Clear();
            Articles.AddRange(articles);
        }
        /// <summary>
        /// Reopens the article dialog for the selected row. It passes the row's own unit, row
        /// number and article so the dialog starts from the current values.
        /// </summary>
        private void EditArticle()
        {
            if (Article is null) return;
            if (!AllowNewArticle) return;
            var dialogParameters = new DialogParameters()
            {
                { "eventSource", BuyArticleDto.EventSources.Transfer },
                { "units", Units.ToList() },
                { "defaultUnit", Article.WarehouseTransferArticle.Unit},
                { "defaultPriceType", PriceType},
                { "warehouses", Warehouses.ToList() },
                { "row",Article.WarehouseTransferArticle.Row },
                { "side", PriceSides.Unknown },
                {"article",Article.WarehouseTransferArticle }
            };
            dialogService.ShowDialog("AddFactorArticleDView", dialogParameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    var preArticle = new WarehouseTransferArticleDto()
                    {
                        WarehouseTransferArticle = r.Parameters.GetValue<TrWarehouseTransferArticles>("editedArticle")
                    };

                    // On Yes, the selected row and a new DTO wrapping the dialog's "editedArticle"
                    // are handed to NotifyItemUpdated. The new DTO keeps only the article, not the
                    // other DTO fields.
                    Articles.NotifyItemUpdated(Article, preArticle);
                }
            });
        }
        /// <summary>
        /// The event may carry rows meant for other screens, so only rows whose source is Transfer
        /// are taken. Each accepted row is marked internal before it is appended.
        /// </summary>
        private void HandleArticleAdded(WarehouseTransferArticleDto obj)
        {
            if (obj.EventSource == BuyArticleDto.EventSources.Transfer)
            {
                obj.IsInternal = true;
                Articles.Add(obj);
            }
        }
        /// <summary>
        /// Requires a source warehouse, which becomes the dialog's default warehouse. The proposed
        /// row number is Articles.Count + 1, so with 3 rows the next one is 4.
        /// </summary>
        private void AddArticle()
        {
            if (SourceWarehouse == null)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا انبار مبدا را مشخص کنید");
                return;
            }
            if (!AllowNewArticle) return;
            if (!isLoaded) return;

            var dialogParameters = new DialogParameters()
            {
                { "eventSource", BuyArticleDto.EventSources.Transfer },
                { "units", Units.ToList() },
                { "defaultUnit", Unit},
                { "defaultPriceType", PriceType},
                { "warehouses", Warehouses.ToList() },
                { "defaultWarehouse",SourceWarehouse},
                { "row",Articles.Count + 1 },
                { "side", PriceSides.Unknown },

            };

            // Existing rows are sent as "preArticles" only when there are some, so the dialog can
            // see what is already on the transfer.
            if (Articles.Any())
                dialogParameters.Add("preArticles", Articles.Select(a => a.WarehouseTransferArticle).Cast<object>().ToList());

            // The callback is empty: a row added here reaches Articles through HandleArticleAdded,
            // not through this result.
            dialogService.ShowDialog("AddFactorArticleDView", dialogParameters, r =>
            {
            });
        }
        /// <summary>
        /// Guards Submit, which is async void and can be started again while an earlier call is
        /// still awaiting. Every exit path sets it back to false.
        /// </summary>
        private bool isBusy = false;
        private async void Submit()
        {
            if (isBusy)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا کمی صبر کنید");
                return;
            }
            isBusy = true;
            if (Articles.Count == 0)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون ردیف نمی تواند ثبت شود");
                isBusy = false;
                return;
            }
            if (SourceWarehouse == null || DestionationWarehouse == null)
            {
                dialogService.ShowMessageDialog("هشدار", "انبار مبدا یا مقصد مشخص نشده است");
                isBusy = false;
                return;
            }
            // Warehouses open to all users are skipped. For any other warehouse, the current user
            // must appear in its WarehouseAccesses, or the save stops and names that warehouse.
            var whArray = new List<TrWarehouses>();
            whArray.Add(SourceWarehouse);
            whArray.Add(DestionationWarehouse);
            foreach (var wh in whArray.Where(a => !a.HasAccessForAllUsers))
            {
                if (!wh.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id))
                {
                    dialogService.ShowMessageDialog("هشدار", $"شما دسترسی کار با انبار {wh.Name} را ندارید");
                    isBusy = false;
                    return;
                }
            }

            DateTime dateTime;
            try
            {
                // Date holds a Persian (Shamsi) date string. A text that does not parse as one is
                // tried as a plain date, and refused if that fails too.
                dateTime = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                if (!DateTime.TryParse(Date, out dateTime))
                {
                    dialogService.ShowMessageDialog("هشدار", "تاریخ وارد شده معتبر نیست");
                    isBusy = false;
                    return;
                }
            }

            // Both bounds are inclusive: a date equal to From or Until is accepted.
            if (dateTime > ConstValues.SaleMali.Until || dateTime < ConstValues.SaleMali.From)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
                isBusy = false;
                return;
            }

            // Rows with no user unit, meaning an id of zero or less or a null entity, take the
            // article's base unit as their user unit before saving.
            Articles.ToList().ForEach(a =>
            {
                if (a.WarehouseTransferArticle.UserUnitId <= 0 || a.WarehouseTransferArticle.UserUnit == null)
                {
                    a.WarehouseTransferArticle.UserUnitId = a.WarehouseTransferArticle.UnitId;
                    a.WarehouseTransferArticle.UserUnit = a.WarehouseTransferArticle.Unit;
                }
            });
            // The edit path overwrites the loaded transfer's rows, date, user and warehouses in
            // place. It does not touch its UId or fiscal year, and it fetches no average prices.
            if (isEdit)
            {
                editedFactor.TransferArticles = Articles.Select(a => a.WarehouseTransferArticle).ToList();
                editedFactor.Date = dateTime;
                editedFactor.UserId = ConstValues.User.Id;
                editedFactor.SourceWarehouse = SourceWarehouse;
                editedFactor.DestinationWarehouse = DestionationWarehouse;

                // The returned entity replaces editedFactor, and the tab is then closed, so the
                // form is not reused after an edit.
                editedFactor = sellService.UpdateWarehouseTransfer(editedFactor);

                dialogService.ShowMessageDialog("پیغام", "ویرایش انتقال انبار با موفقیت انجام شد");
                eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("WarehouseTransferView");//که حتما وقتی وارد شد بسته شود
            }
            else
            {
                // A new transfer takes the form's UId counter and the current fiscal year's id.
                var factor = new TrWarehouseTransfers
                {
                    TransferArticles = Articles.Select(a => a.WarehouseTransferArticle).ToList(),
                    Date = dateTime,
                    UId = UId,
                    UserId = ConstValues.User.Id,
                    SourceWarehouse = SourceWarehouse,
                    DestinationWarehouse = DestionationWarehouse,
                    SaleMaliId = ConstValues.SaleMali.Id
                };
                // A lazy sequence with one product id per row, so a product that appears on two
                // rows is listed twice.
                var productIds = factor.TransferArticles.Select(a => a.ProductId);
                Dictionary<int, double> avgPrices;
                try
                {
                    // Average prices are asked for up to the transfer date and passed into
                    // AddWarehouseTransfer. A failure in either call shows an error and keeps the
                    // rows, so the user can submit again.
                    avgPrices = await avgPriceService.GetAvgPrices(new Data.Models.Dto.AvgPriceRequest { EndDate = factor.Date, ProductIds = productIds });

                    factor = await sellService.AddWarehouseTransfer(factor, avgPrices);
                }
                catch (Exception)
                {
                    dialogService.ShowMessageDialog("هشدار", "خطا در ثبت حواله انبار");
                    isBusy = false;
                    return;
                }
                // The dialog's Yes button ("print and next") sets isPrint, and the printing below
                // runs only when isPrint is already true once ShowMessageDialog returns.
                var isPrint = false;
                dialogService.ShowMessageDialog("پیغام", "حواله انبار با موفقیت ثبت شد", ButtonDialog.YesNo, r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        isPrint = true;
                    }
                }, buttonContentLeft: "چاپ و بعدی", buttonContentRight: "بعدی");
                if (isPrint)
                {
                    var reportPath = "Reports/WarehouseTransfer.mrt";
                    var doc = new StiReport();
                    doc.Load(reportPath);
                    doc.Dictionary.Variables["FromWarehouse"].Value = SourceWarehouse.Name;
                    doc.Dictionary.Variables["Date"].Value = Date;
                    doc.Dictionary.Variables["UId"].Value = UId.ToString();
                    doc.Dictionary.Variables["ToWarehouse"].Value = DestionationWarehouse.Name;
                    doc.Dictionary.Variables["User"].Value = ConstValues.User.Name;
                    // Each printed line's Price is the product's average price, or 0 when the map
                    // has no entry for it. Amount is that price times Quantity, so an average of
                    // 12.5 with a quantity of 4 prints 50.
                    doc.RegBusinessObject("Items", Articles.Select(a => new
                    {
                        Name = a.WarehouseTransferArticle.Product.Name,
                        Quantity = a.WarehouseTransferArticle.Quantity,
                        Code = a.WarehouseTransferArticle.Product.UId,
                        Unit = a.WarehouseTransferArticle.Unit.Name,
                        Cat = a.WarehouseTransferArticle.Product.Cat.Name,
                        Price = avgPrices.ContainsKey(a.WarehouseTransferArticle.ProductId) ? avgPrices[a.WarehouseTransferArticle.ProductId] : 0,
                        Amount = (avgPrices.ContainsKey(a.WarehouseTransferArticle.ProductId) ? Convert.ToDecimal(avgPrices[a.WarehouseTransferArticle.ProductId]) : 0) * a.WarehouseTransferArticle.Quantity,
                    }));
                    doc.RenderWithWpf(true);
                    doc.ShowWithWpf();
                }

                // Readies the form for the next transfer: the number goes up by one and the rows
                // are cleared, while the date and both warehouses are kept.
                UId++;
                Articles.Clear();
            }

            isBusy = false;
        }
        public override bool IsRepeat { get { return false; } }
        /// <summary>
        /// Returning false means navigation never reuses this instance, so each visit gets a new
        /// view model.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        /// <summary>
        /// The load block runs only while isLoaded is false. Units and warehouses are fetched and
        /// appended, and when a "factor" parameter is present the form is filled from that
        /// transfer.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (!isLoaded)
            {
                // Read before the awaits, so the number is in place even if a later fetch fails.
                UId = sellService.GetLatestWarehouseTransferUId();

                var units = await productService.GetUnits();
                var ws = await warehouseService.GetWarehouses();
                var acs = await accountService.GetRawAccountsWithParent(true);

                Units.AddRange(units.Payload);
                Warehouses.AddRange(ws.Payload); ;

                if (navigationContext.Parameters.ContainsKey("factor"))
                {

                    editedFactor = navigationContext.Parameters.GetValue<TrWarehouseTransfers>("factor");
                    Date = editedFactor.Date.ConvertMiladiToShamsi("yyyy/MM/dd");
                    SourceWarehouse = editedFactor.SourceWarehouse;
                    DestionationWarehouse = editedFactor.DestinationWarehouse;
                    Articles.AddRange(editedFactor.TransferArticles.Select(a => new WarehouseTransferArticleDto
                    {
                        WarehouseTransferArticle = a
                    }));

                    // With an "isEdit" key, the transfer's contents are copied into a new transfer
                    // that keeps the fresh UId. Only without the key does the form switch to
                    // editing, taking the transfer's own UId and changing the title.
                    if (navigationContext.Parameters.ContainsKey("isEdit"))
                    {
                        if (navigationContext.Parameters.GetValue<bool>("isEdit") == false)
                        {
                            isEdit = false;
                        }
                    }
                    else
                    {
                        UId = editedFactor.UId;
                        isEdit = true;
                        Title = $"ویرایش قبض {editedFactor.UId}";
                    }
                }
            }
            // Set even when no parameters were given, which lets AddArticle work from then on.
            isLoaded = true;
        }
    }
}
