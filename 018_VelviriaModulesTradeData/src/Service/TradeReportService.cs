/*
 * Routes trade report requests to repository queries. It picks a breaking-report query from an
 * integer transaction type and passes review-sell requests straight through. The repository from
 * the constructor is its only state.
 */
using Velviria.Modules.Trade.Data.Repository.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Enums;

namespace Velviria.Modules.Trade.Data.Service
{
    public class TradeReportService : ITradeReportService
    {
        private readonly ITradeRepository tradeRepository;

        public TradeReportService(ITradeRepository tradeRepository)
        {
            this.tradeRepository = tradeRepository;
        }

        /// <summary>
        /// The integer is compared with TransactionType members cast to int. For example,
        /// (int)TransactionType.Purchase runs GetBuyBreakingReport. Any other number returns null
        /// rather than an empty sequence, so callers must check for null before enumerating.
        /// </summary>
        public async Task<IEnumerable<BreakingReportDto>> GetProductBreakingReport(BreakingReportRequest breakingReportRequest, int transactionType)
        {

            switch (transactionType)
            {
                case (int)TransactionType.Sale:
                    return await tradeRepository.GetSellBreakingReport(breakingReportRequest);
                case (int)TransactionType.Purchase:
                    return await tradeRepository.GetBuyBreakingReport(breakingReportRequest);
                case (int)TransactionType.BackOfSale:
                    return await tradeRepository.GetBackOfSellBreakingReport(breakingReportRequest);
                case (int)TransactionType.WarehouseFactor:
                    return await tradeRepository.GetWarehouseFactorBreakingReport(breakingReportRequest);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The repository's list comes back unchanged, with no wrapping or filtering.
        /// </summary>
        public async Task<List<Models.ReviewSellDto>> GetReviewSellReport(Models.ReviewSellReq request)
        {
            return await tradeRepository.GetReviewSellReport(request);
        }
    }
}
