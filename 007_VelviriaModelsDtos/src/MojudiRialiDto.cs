/*
 * Represents a row of a valued stock report for one product in one warehouse: quantities, unit
 * prices and derived totals, plus display fields for date, transaction type and float name.
 */
namespace Velviria.Models.Dtos
{
    public class MojudiRialiDto
    {
        public string WarehouseName { get; set; }
        public string ProductName { get; set; }
        public int ProductId { get; set; }
        public int WarehouseId { get; set; }
        public double Input { get; set; }
        public double InputQuantity { get; set; }
        public double Output { get; set; }
        public double OutputQuantity { get; set; }
        public double InputPrice { get; set; }
        public double OutputPrice { get; set; }
        /// <summary>
        /// Each total is a quantity times a unit price: Input 12 at InputPrice 5 gives 60. Output
        /// works the same way.
        /// </summary>
        public double TotalInputPrice => Input * InputPrice;
        public double TotalOutputPrice => Output * OutputPrice;
        public double Remain { get; set; }
        public double AvgPrice { get; set; }
        public string FloatName { get; set; }
        public int Row {get;set;}
        public string Date { get; set; }
        public string TransactionType { get; set; }
        public int UId { get; set; }
        public double FPQuantity { get; set; }
        public double FPPrice { get; set; }
        /// <summary>
        /// Uses the same rule with the first-period pair: FPQuantity 3 at FPPrice 10 gives 30.
        /// </summary>
        public double FPTotalPrice => FPQuantity * FPPrice;
        
    }
}
