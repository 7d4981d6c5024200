using Velviria.Models.Dtos.Trade;
using Velviria.Modules.Trade.Data.Models;

namespace Velviria.Modules.Trade.Data.Service.Contracts;

public interface ITradeReportService
{
    Task<IEnumerable<BreakingReportDto>> GetProductBreakingReport(BreakingReportRequest breakingReportRequest, int transactionType);
    Task<List<ReviewSellDto>> GetReviewSellReport(ReviewSellReq request);
}
