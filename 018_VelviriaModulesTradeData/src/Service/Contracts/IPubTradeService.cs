/*
 * Contract with one asynchronous operation that sends a single sell factor.
 */
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;

namespace Velviria.Modules.Trade.Data.Service.Contracts;

public interface IPubTradeService
{
    Task SendFactor(TrSellFactors factor);
}
