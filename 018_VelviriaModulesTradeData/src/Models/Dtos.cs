/*
 * Models warehouses, stock movements, people, sell lists and sell reviews for display, and derives
 * text and totals from the data they wrap. ProductItemMojudiDto wraps one ItemMojudtiDto movement.
 * Its own IsInput flag sends that movement's quantity to either Input or Output, and the price
 * totals and the number text are built from those two. SellListDto works out its totals from its
 * Articles list of SellArticleListDto rows, whose amounts are stored values that must already be
 * filled in. PersonDto and WarehouseItemDto read straight through to a wrapped entity, so that
 * entity has to be set before any of their properties are read.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Velviria.Modules.Trade.Data.Models
{
    public class WarehouseItemDto
    {
        public TrWarehouses Warehouse { get; set; }

        /// <summary>
        /// Needs Warehouse set; the enum's description text is read again on every access.
        /// </summary>
        public string WarehouseType => this.Warehouse.WarehouseType.GetDescription();
    }
    public class ItemMojudtiDto
    {
        public int ProductId { get; set; }
        public int WarehouseId { get; set; }
        public string WarehouseName { get; set; }
        public DateTime? Date { get; set; }
        public int UId { get; set; }
        public int FloatItemId { get; set; }
        public string FloatName { get; set; }
        public double Quantity { get; set; }
        public TimeSpan Time { get; set; }

        public TransactionTypes TransactionType { get; set; }
        /// <summary>
        /// Defaults to 1 so that a movement built without a package value counts as one unit per
        /// package.
        /// </summary>
        public float ProductPackage { get; set; } = 1f;
        public bool IsInput { get; set; }
        public double Price { get; set; }
        public double Discount { get; set; }
        public int ProductUId { get; set; }
        public List<TrArticleProductVars> Vars { get; set; }

    }
    /// <summary>
    /// Most derived members read MojudiItem directly, so it must be set before Input, Output, Date,
    /// Time or TransactionType are read.
    /// </summary>
    public class ProductItemMojudiDto
    {
        public ItemMojudtiDto MojudiItem { get; set; }
        public double FirstPeriodQuantity { get; set; }
        public double PrePeriodQuantity { get; set; }
        public bool IsInput { get; set; }
        public double Mojudi { get; set; }
        public string FriendlyMojudi => ConvertDoubleToString(Mojudi);
        public double Quantity { get; set; }
        public double Input
        {
            get
            {
                // Uses this wrapper's IsInput, not MojudiItem.IsInput, so the caller must set it;
                // e.g. Quantity 5 with IsInput false gives Input 0 and Output 5.
                if (!IsInput)
                    return 0;
                return MojudiItem.Quantity;
            }
        }
        public string FriendlyInput => ConvertDoubleToString(Input);
        public double Output
        {
            get
            {
                if (IsInput)
                    return 0;
                return MojudiItem.Quantity;
            }
        }
        public string FriendlyOutput => ConvertDoubleToString(Output);

        public float ProductPackage => MojudiItem.ProductPackage;
        /// <summary>
        /// Gives null when the movement has no date; otherwise formats it as a Shamsi yyyy/MM/dd
        /// string.
        /// </summary>
        public string Date => MojudiItem.Date?.ConvertMiladiToShamsi("yyyy/MM/dd");
        public TimeSpan Time => MojudiItem.Time;
        public string TransactionType => GetTransactionType(MojudiItem.TransactionType);
        public int Row { get; set; }
        public string UserName { get; set; }
        public double Price { get; set; }
        public double TotalInputPrice => Input * Price;
        public double TotalOutputPrice => Output * Price;
        public double AvgPrice { get; set; }
        /// <summary>
        /// Maps each listed transaction type to a fixed label, and gives null for any other value.
        /// </summary>
        private string GetTransactionType(TransactionTypes transactionType)
        {
            return transactionType switch
            {
                TransactionTypes.Production => "تولید",
                TransactionTypes.Sell => "فروش",
                TransactionTypes.FirstPeriod => "اول دوره",
                TransactionTypes.WarehouseCoupon => "حواله انبار",
                TransactionTypes.Buy => "خرید",
                TransactionTypes.Variable => "کالای جزء",
                TransactionTypes.WarehouseTransaction => "انتقال انبار",
                TransactionTypes.ReturnFromBuy=> "برگشت از خرید",
                TransactionTypes.ReturnFromSell=> "برگشت از فروش",
                TransactionTypes.Transfered=> "منقول از قبل",
                TransactionTypes.WarehouseCount=> "انبارگردانی",
                _ => null
            };
        }

        /// <summary>
        /// Same rule as the report DTO: fractional values are rounded to 5 places and whole numbers
        /// are left alone, with invariant-culture output.
        /// </summary>
        private static string ConvertDoubleToString(double number)
        {
            if (number % 1 != 0)
                number = Math.Round(number, 5);
            return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
    public class PersonDto
    {
        public FloatPersons Person { get; set; }
        /// <summary>
        /// Values are always read from Person and the empty setters discard anything assigned, so
        /// writing to these properties never changes the wrapped entity. Name also needs
        /// Person.FloatItem to be set.
        /// </summary>
        public int UId { get => Person.UId; set { } }
        public string Mobile { get => Person.Mobile; set { } }
        public string Address { get => Person.Address; set { } }
        public string Name { get => Person.FloatItem.Name; set { } }
    }
    public class SellListDto
    {
        public int Id { get; set; }
        public int UId { get; set; }
        public DateTime Date { get; set; }
        public TimeSpan Time { get; set; }
        public bool IsFormal { get; set; }
        public decimal Cost { get; set; }
        public decimal Extra { get; set; }
        public decimal Discount { get; set; }
        public string Desc { get; set; }
        public string Serial { get; set; }
        public FactorTypes FactorType { get; set; }
        public DateTime? ExpireDate { get; set; }
        public DateTime? UpdatedAt { get; set; }

        public string Customer { get; set; }
        public string User { get; set; }
        public int DocUId { get; set; }

        public string Updater { get; set; }
        public bool HasTaxFactor { get; set; }

        public int FormalUId { get; set; }
        public bool? IsCash { get; set; }

        /// <summary>
        /// Takes the article discounts off the sum of the articles' stored TotalPrice; e.g.
        /// TotalPrices of 100 and 50 with discounts of 10 and 5 give 135.
        /// </summary>
        public decimal TotalPrice => Articles.Sum(a => a.TotalPrice) - Articles.Sum(a => a.Discount);
        /// <summary>
        /// Adds the header Extra and Cost to the articles' stored FinalPrice sum and then takes off
        /// the header Discount; e.g. 200 + 20 + 5 - 15 gives 210.
        /// </summary>
        public decimal FinalPrice => Articles.Sum(a => a.FinalPrice) + Extra + Cost - Discount;
        /// <summary>
        /// Starts as an empty list, so with no articles both totals reduce to the header amounts
        /// and TotalCount is 0.
        /// </summary>
        public List<SellArticleListDto> Articles { get; set; } = new();
        public int TotalCount => Articles.Count();


        #region Helpers
        public string PersianDate => Date.ConvertMiladiToShamsi();
        public string PersianFactorType => FactorType.GetDescription();
        public string PersianUpdatedAt => UpdatedAt?.ConvertMiladiToShamsi();
        /// <summary>
        /// Shows the formal number when there is one, meaning FormalUId is above 0, and otherwise
        /// falls back to UId.
        /// </summary>
        public int PresentUId => FormalUId > 0 ? FormalUId : UId;

        /// <summary>
        /// True only when the factor is formal and IsCash is explicitly true; a null IsCash counts
        /// as false.
        /// </summary>
        public bool IsCashFactor => IsFormal ? IsCash.GetValueOrDefault() == true : false;
        #endregion
    }
    /// <summary>
    /// Every amount here is stored as given and nothing is computed, so SellListDto's totals are
    /// only as correct as the values filled in.
    /// </summary>
    public class SellArticleListDto
    {
        public int Id { get; set; }
        public decimal Avarez { get; set; }
        public decimal Tax { get; set; }
        public decimal Discount { get; set; }
        public decimal FinalPrice { get; set; }
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public int Row { get; set; }
        public decimal TotalPrice { get; set; }
        public string Product { get; set; }
        public string Cat { get; set; }
        public string Unit { get; set; }
        public string Warehouse { get; set; }
    }
    public class ReviewSellDto
    {
        public FloatItems FloatItem { get; set; }
        public FloatGroups FloatGroup { get; set; }
        public TrProducts Product { get; set; }
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public decimal Discount { get; set; }
        public decimal Tax { get; set; }
    }
}
