/*
 * Filter dialog that gathers search criteria for production records and returns them as one
 * request object. Opening the dialog fills the product, warehouse and user lists that the view
 * offers as choices. The dates are held as text and start at the bounds from ConstValues.SaleMali.
 * Running FilterCommand parses the dates, turns unset fields into nulls and builds a
 * SellFactorFindRequest. It then closes the dialog with OK and passes the request under the key
 * "request".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Production.Main.ViewModels
{
    internal class ProductionFilterDViewModel : BindableBase, IDialogAware
    {
        private readonly ISharedFloatService floatService;
        private readonly ISharedTradeServices productService;
        private readonly ISharedUserService userService;
        /// <summary>
        /// Zero means no bound. Filter sends a zero as null, so FromUId 0 and UntilUId 50 become a
        /// request with FromUId null and UntilUId 50.
        /// </summary>
        private int fromUId;
        private int untilUId;
        /// <summary>
        /// Holds one of the anonymous items from ProductionReasons, or null. Filter reads only its
        /// Key member.
        /// </summary>
        private dynamic? productionReason;
        private TrWarehouses? warehouse;
        private TrProducts? product;
        private MainUsers? user;

        /// <summary>
        /// Prism's dialog service sets this handler when the dialog is shown; null! only suppresses
        /// the nullable warning.
        /// </summary>
        public event Action<IDialogResult> RequestClose = null!;

        public int FromUId
        {
            get => fromUId;
            set => SetProperty(ref fromUId, value);
        }

        public int UntilUId
        {
            get => untilUId;
            set => SetProperty(ref untilUId, value);
        }

        public string? FromDate
        {
            get => fromDate;
            set => SetProperty(ref fromDate, value);
        }

        public string? UntilDate
        {
            get => untilDate;
            set => SetProperty(ref untilDate, value);
        }

        public MainUsers? User
        {
            get => user;
            set => SetProperty(ref user, value);
        }
        public ObservableCollection<MainUsers?> Users { get; set; } = new ObservableCollection<MainUsers?>();

        public dynamic ProductionReason
        {
            get => productionReason;
            set => SetProperty(ref productionReason, value);
        }
        public ObservableCollection<TrProducts?> Products { get; set; } = new ObservableCollection<TrProducts?>();

        public TrProducts? Product
        {
            get => product;
            set => SetProperty(ref product, value);
        }
        public ObservableCollection<TrWarehouses?> Warehouses { get; set; } = new ObservableCollection<TrWarehouses?>();

        public TrWarehouses? Warehouse
        {
            get => warehouse;
            set => SetProperty(ref warehouse, value);
        }

        public DelegateCommand FilterCommand { get; set; }
        /// <summary>
        /// Creates one anonymous item per ProductionReasons enum member, with the member's
        /// description as Value and the member itself as Key. The query is deferred, so it runs
        /// again each time the list is enumerated.
        /// </summary>
        public IEnumerable<dynamic> ProductionReasons { get; set; } = from ProductionReasons a in Enum.GetValues(typeof(ProductionReasons)) select new { Value = a.GetDescription(), Key = a };

        /// <summary>
        /// GetValueOrDefault yields DateTime.MinValue when a bound is null. The result is formatted
        /// as a current-culture short date and then parsed back by Filter.
        /// </summary>
        private string? fromDate = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
        private string? untilDate = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();

        public ProductionFilterDViewModel(ISharedFloatService floatService, ISharedTradeServices productService, ISharedUserService userService)
        {
            this.floatService = floatService;
            this.productService = productService;
            this.userService = userService;
            FilterCommand = new DelegateCommand(Filter);
        }
        private void Filter()
        {
            DateTime? from = null;
            DateTime? until = null;
            // A date that fails to parse is ignored and leaves that bound null, so the request has
            // no limit on that side instead of the dialog failing.
            try
            {
                from = PersianDateTime.Parse(FromDate).ToDateTime();
            }
            catch
            {
            }

            try
            {
                until = PersianDateTime.Parse(UntilDate).ToDateTime();
            }
            catch
            {
            }

            var request = new SellFactorFindRequest
            {
                FromDate = from,
                UntilDate = until,
                ProductionReason = (ProductionReasons?)ProductionReason?.Key,
                FromUId = FromUId == 0 ? null : FromUId,
                ProductId = Product?.Id,
                UntilUId = UntilUId == 0 ? null : UntilUId,
                WarehouseId = Warehouse?.Id,
                UserId = User?.Id
            };
            var p = new DialogParameters();
            p.Add("request", request);
            // The caller receives the request only through this OK result; closing the dialog any
            // other way returns no "request" parameter.
            RequestClose.Invoke(new DialogResult(ButtonResult.OK, p));
        }

        public string? Title => "فیلتر لیست فاکتور";
        /// <summary>
        /// Always allows closing, including through the window's own close button.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// The dialog parameters are not read. Each call appends to the three lists in this order:
        /// products, then warehouses, then users.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            Products.AddRange(productService.GetAllProducts(new ProductFindRequest()));
            // Awaits the warehouse lookup and adds the items from the response's Result.
            Warehouses.AddRange((await productService.GetWarehouses()).Result);
            Users.AddRange(userService.GetUsers().Result);
        }
    }


}
