/*
 * Holds a configuration whose every property starts with a populated default, so a newly
 * constructed instance is usable as is, while public setters let callers replace any part
 * wholesale.
 */
using System.Collections.Generic;
using Velviria.Projects.Argon.Data.Models.Enums;

namespace Velviria.Projects.Argon.Data.Models
{
    public class SettingDto
    {
        public CommonSetting Setting { get; set; } = new CommonSetting(2, 1, 1, 50);
        /// <summary>
        /// Keyed by product type, so each type appears at most once; a duplicate key in this
        /// initializer would throw when the object is created.
        /// </summary>
        public Dictionary<ProductTypes, Product> Products { get; set; } = new()
        {
            { ProductTypes.Gold, new Product(10, 3, 7) }
        };
        public Dictionary<ServiceTypes, Service> Services { get; set; } = new()
        {
            { ServiceTypes.Commission, new Service(10) }
        };

        /// <summary>
        /// Each invoice setting is a separate instance, so changing one leaves the others
        /// untouched.
        /// </summary>
        public InvoiceSetting BuyFactorSetting { get; set; } = new InvoiceSetting(32);
        public InvoiceSetting SellFactorSetting { get; set; } = new InvoiceSetting(24);
        public InvoiceSetting ServiceFactorSettings { get; set; } = new InvoiceSetting(24);
        public InvoiceSetting ReceiveSetting { get; set; } = new InvoiceSetting(24);
        /// <summary>
        /// A list, unlike the dictionaries above, accepts repeated values; several entries share
        /// the arguments 22 and 23.
        /// </summary>
        public List<TransactionSetting> TransactionSettings { get; set; } = new()
        {
            new TransactionSetting(TxTypes.ReyGiriPardakht, 12, 13, true, PersonSides.Bes, 14),
            new TransactionSetting(TxTypes.BardashtFee, 14, 15),
            new TransactionSetting(TxTypes.Variz, 16, 17, true, PersonSides.Bes, 14),
            new TransactionSetting(TxTypes.Bardasht, 18, 19, true, PersonSides.Bed, 14),
            new TransactionSetting(TxTypes.BargashtReyGiri, 24, 21, true, PersonSides.Bed, 14),
            new TransactionSetting(TxTypes.BargashtBardashtFee, 22, 23),
            new TransactionSetting(TxTypes.SellCommision, 22, 23, true, PersonSides.Bed, 14),
            new TransactionSetting(TxTypes.Receive, 22, 23, true, PersonSides.Bed, 14),
            new TransactionSetting(TxTypes.Payment, 22, 23, true, PersonSides.Bed, 14)
        };
    }
}
