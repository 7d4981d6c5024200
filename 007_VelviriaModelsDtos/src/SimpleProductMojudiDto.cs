/*
 * Holds stock-ledger rows. SimpleProductMojudiDto is one movement of a product in a warehouse.
 * SimpleProductMojudiWrapperDto wraps one such row and adds running figures and derived display
 * values. The wrapper reads quantity, date, time, package and transaction type from MojudiItem, so
 * MojudiItem must be assigned before any derived getter is read. The wrapper's own IsInput, not
 * the item's, decides whether the quantity counts as input or output.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using System;
using System.Collections.Generic;

namespace Velviria.Models.Dtos
{
    public class SimpleProductMojudiDto
    {
        public int ProductId { get; set; }
        public int WarehouseId { get; set; }
        public string? WarehouseName { get; set; }
        public DateTime? Date { get; set; }
        public int UId { get; set; }
        public int FloatItemId { get; set; }
        public string? FloatName { get; set; }
        public double Quantity { get; set; }
        public TimeSpan Time { get; set; }
        public TransactionTypes TransactionType { get; set; }
        public bool IsInput { get; set; }
        public double Price { get; set; }
        public double Discount { get; set; }
        public int ProductUId { get; set; }
        public List<TrArticleProductVars> Vars { get; set; }= null!;
        /// <summary>
        /// Defaults to 1, so a row with no package set reports a package size of 1.
        /// </summary>
        public float ProductPackage { get; set; } = 1;
    }
    public class SimpleProductMojudiWrapperDto
    {
        /// <summary>
        /// Maps each listed transaction type to a fixed display label. Any other value falls
        /// through the switch and yields null.
        /// </summary>
        private string? GetTransactionType(TransactionTypes transactionType)
        {
            switch (transactionType)
            {
                case TransactionTypes.FirstPeriod: return "اول دوره";
                case TransactionTypes.Buy: return "خرید";
                case TransactionTypes.Sell: return "فروش";
                case TransactionTypes.Production: return "تولید";
                case TransactionTypes.TransferInProductionMade: return "کالای جزء";
                case TransactionTypes.Warehouse: return "حواله انبار";
                case TransactionTypes.Transferring: return "انتقال انبار";
                case TransactionTypes.BackOfSell: return "برگشت از فروش";
                case TransactionTypes.BackOfBuy: return "برگشت از خرید";
                case TransactionTypes.TransferredFromPreviousPeriod: return "منقول از قبل";
                case TransactionTypes.Inventory: return "انبارگردانی";

            }
            return null;
        }
        public SimpleProductMojudiDto MojudiItem { get; set; } = null!;
        public double FirstPeriodQuantity { get; set; }
        public double PrePeriodQuantity { get; set; }
        public bool IsInput { get; set; }

        public double Mojudi { get; set; }
        public double Quantity { get; set; }
        /// <summary>
        /// Input and Output split MojudiItem.Quantity by the wrapper's IsInput. With IsInput true
        /// and quantity 5, Input is 5 and Output is 0.
        /// </summary>
        public double Input { get => IsInput ? MojudiItem.Quantity : 0; }
        public double Output { get => IsInput ? 0 : MojudiItem.Quantity; }
        public float ProductPackage { get => MojudiItem.ProductPackage; }
        /// <summary>
        /// Converts the item's date with ConvertMiladiToShamsi using the yyyy/MM/dd pattern. A null
        /// date gives null.
        /// </summary>
        public string? Date { get => MojudiItem.Date?.ConvertMiladiToShamsi("yyyy/MM/dd"); }
        public TimeSpan Time { get => MojudiItem.Time; }
        public string? TransactionType { get => GetTransactionType(MojudiItem.TransactionType); }
        public int Row { get; set; }
        public string? UserName { get; set; }
        public double Price { get; set; }
        /// <summary>
        /// Uses the wrapper's Price, not MojudiItem.Price. Input 5 at Price 20 gives 100, and the
        /// output total is then 0.
        /// </summary>
        public double TotalInputPrice { get => Input * Price; }
        public double TotalOutputPrice { get => Output * Price; }
        public double AvgPrice { get; set; }
    }
}
