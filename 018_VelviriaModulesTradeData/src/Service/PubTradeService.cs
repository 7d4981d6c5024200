/*
 * Implements the trade-factor send contract with a method that ignores the given sell factor and
 * finishes at once.
 */
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Entities;
using System.Threading.Tasks;

namespace Velviria.Modules.Trade.Data.Service
{
    public class PubTradeService : IPubTradeService
    {
        public PubTradeService()
        {
        }
        public Task SendFactor(TrSellFactors factor)
        {
            // Task.FromResult(0) gives an already-completed task, so callers that await it
            // continue synchronously.
            return Task.FromResult(0);
        }
    }
}
