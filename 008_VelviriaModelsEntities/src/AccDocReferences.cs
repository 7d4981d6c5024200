/*
 * Ties an accounting document to one other record of a kind named by DocReferenceType. Each
 * possible target has its own nullable key and navigation: buy, sell, warehouse and service
 * factors, production, receive, cheque status, payment, BackOfSell, BackOfBuy and ArgonCommission.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities
{

    public class AccDocReferences : EntityDef
    {
        public int DocId { get; set; }
        public AccDocs Doc { get; set; }

        /// <summary>
        /// All the target keys are nullable, so a row can carry any mix of them. This class does
        /// not check them against DocReferenceType; code that fills a row must keep the two
        /// consistent.
        /// </summary>
        public DocReferenceTypes DocReferenceType { get; set; }

        public int? BuyFactorId { get; set; }
        public TrBuyFactors BuyFactor { get; set; }

        public int? SellFactorId { get; set; }
        public TrSellFactors SellFactor { get; set; }

        public int? WarehouseFactorId { get; set; }
        public TrWarehouseFactors WarehouseFactor { get; set; }

        public int? ProductionId { get; set; }
        public PrProduction Production { get; set; }

        public int? ReceiveId { get; set; }
        public ExReceives Receive { get; set; }

        public int? ChequeStatusId { get; set; }
        public ExChequeStatuses ChequeStatus { get; set; }

        public int? PaymentId { get; set; }
        public ExPayments Payment { get; set; }

        public int? BackOfSellId { get; set; }
        public TrBackOfSells BackOfSell { get; set; }

        public int? BackOfBuyId { get; set; }
        public TrBackOfBuys BackOfBuy { get; set; }

        public int? ServiceFactorId { get; set; }
        public TrServiceFactors ServiceFactor { get; set; }

        public int? ArgonCommissionId { get; set; }
        public ArgonCommissions ArgonCommission { get; set; }
    }
}
