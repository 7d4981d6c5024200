/*
 * Holds request and response shapes for trade services, inventory-value reports and the bank tax
 * feature, and derives display values from the entities or numbers they carry. Most members are
 * plain settable values. The computed ones read from their stored values on every access: Shamsi
 * date text, price totals, rounded number text and the newest tax factor. Nothing is cached, so
 * the totals follow any change to the articles underneath.
 */
using Velviria.Models.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Velviria.Models.Helpers.Extensions;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Dtos;

namespace Velviria.Modules.Trade.Data.Models.Dto
{
    #region TradeServices
    public class AvgPriceRequest
    {
        public IEnumerable<int> ProductIds { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? StartDate { get; set; }
        public int? WarehouseId { get; set; }
        public List<int> VariableValues { get; set; }
    }
    public class BackOfSellDto
    {
        public TrBackOfSells BackOfSell { get; set; }
        /// <summary>
        /// Reads BackOfSell without a null check, so this property, TotalPrice and FinalPrice all
        /// need BackOfSell set, and the two totals also need its Articles.
        /// </summary>
        public string Date => BackOfSell.Date.ConvertMiladiToShamsi("yyyy/MM/dd");
        public decimal TotalPrice => BackOfSell.Articles.Sum(a => a.Price * a.Quantity);
        /// <summary>
        /// Each article adds Price*Quantity minus its Discount plus Tax and Avarez, and the header
        /// Discount is taken off once at the end; e.g. Price 10, Quantity 3, Discount 2, Tax 1,
        /// Avarez 1 gives 31, and a header Discount of 5 leaves 26.
        /// </summary>
        public decimal FinalPrice => BackOfSell.Articles.Sum(a => a.Price * a.Quantity - a.Discount + a.Tax + a.Avarez) - BackOfSell.Discount;
        /// <summary>
        /// The null-conditional chain yields null when BackOfSell, its DocReference or that Doc is
        /// missing, rather than throwing.
        /// </summary>
        public int? DocUId => BackOfSell?.DocReference?.Doc?.UId;
        public string FactorType => BackOfSell?.SellFactor?.FactorType.GetDescription();
    }

    public class AnbargardaniDto
    {
        public int Row { get; set; }
        public string Date { get; set; }
        public string WarehouseName { get; set; }
        public int WarehouseId { get; set; }
        public string User { get; set; }
        public List<AnbargardaniItems> Items { get; set; }
    }
    public class AnbargardaniItems
    {
        public int Id { get; set; }
        public string Product { get; set; }
        public decimal Quantity { get; set; }
        public decimal Contradiction { get; set; }
        public string Unit { get; set; }
        public int Row { get; set; }
    }
    #endregion

    #region Report

    public class InventoryMoneyDto
    {
        public string WarehouseName { get; set; }
        public string ProductName { get; set; }
        public int ProductId { get; set; }
        public int WarehouseId { get; set; }
        public double Input { get; set; }
        public string FriendlyInput => ConvertDoubleToString(Input);
        public double InputQuantity { get; set; }
        public double Output { get; set; }
        public string FriendlyOutput => ConvertDoubleToString(Output);
        public double OutputQuantity { get; set; }
        public double InputPrice { get; set; }
        public double OutputPrice { get; set; }
        /// <summary>
        /// Multiplies the stored Input quantity by the unit InputPrice on each read;
        /// TotalOutputPrice and FPTotalPrice do the same with their own pairs.
        /// </summary>
        public double TotalInputPrice => Input * InputPrice;
        public double TotalOutputPrice => Output * OutputPrice;
        public double Remain { get; set; }
        public string FriendlyRemain => ConvertDoubleToString(Remain);
        public double AvgPrice { get; set; }
        public string FloatName { get; set; }
        public int Row { get; set; }
        public string Date { get; set; }
        public string TransactionType { get; set; }
        public int UId { get; set; }

        public double FPQuantity { get; set; }
        public double FPPrice { get; set; }
        public double FPTotalPrice => FPQuantity * FPPrice;

        /// <summary>
        /// Rounds only fractional values, to 5 places, and whole numbers pass through unchanged;
        /// the invariant culture keeps '.' as the separator, e.g. 2.1234567 becomes "2.12346" and 3
        /// becomes "3".
        /// </summary>
        private static string ConvertDoubleToString(double number)
        {
            if (number % 1 != 0)
                number = Math.Round(number, 5);
            return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
    #endregion

    #region BankAPI

    public class SellTaxDto : SellFactorDto
    {
        /// <summary>
        /// Picks the inherited tax factor with the highest TaxFactor.Row, and gives null when
        /// TaxFactors is null or empty.
        /// </summary>
        public TaxFactorDto LatestTaxFactor => TaxFactors?.OrderByDescending(a => a.TaxFactor.Row)?.FirstOrDefault();
    }

    #endregion
}
