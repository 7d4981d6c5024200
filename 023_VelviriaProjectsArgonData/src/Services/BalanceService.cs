using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.Find;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;

namespace Velviria.Projects.Argon.Data.Services;

public class BalanceService : IBalanceService
{
    private readonly ISellRepo sellRepo;
    private readonly IBuyRepo buyRepo;
    private readonly ICommissionRepo commissionRepo;
    private readonly IOffsetRepo offsetRepo;

    public BalanceService(ISellRepo sellRepo, IBuyRepo buyRepo, ICommissionRepo commissionRepo, IOffsetRepo offsetRepo)
    {
        this.sellRepo = sellRepo;
        this.buyRepo = buyRepo;
        this.commissionRepo = commissionRepo;
        this.offsetRepo = offsetRepo;
    }

    /// <summary>
    /// The person's gold movements (buys, sells, commissions, offsets) in time order. Bid and
    /// Credit sides bring grams in, Ask and Debit take them out; each row's value is grams times
    /// its price, and Remain / RemainPrice run over the rows.
    /// </summary>
    public async Task<List<ArgWeightBalanceDto>> GetPersonBalance(PersonFindRequest request)
    {
        var items = new List<ArgBalanceItemDto>();
        items.AddRange(await sellRepo.GetBalanceItems(request));
        items.AddRange(await buyRepo.GetBalanceItems(request));
        items.AddRange(await commissionRepo.GetBalanceItems(request));
        items.AddRange(await offsetRepo.GetBalanceItems(request));

        decimal remain = 0, remainPrice = 0;
        var result = new List<ArgWeightBalanceDto>();
        foreach (var item in items.OrderBy(a => a.Date.Date).ThenBy(a => a.Time))
        {
            var isInput = item.Side is PriceSides.Bid or PriceSides.Credit;
            var value = item.Amount * item.Price;
            remain += isInput ? item.Amount : -item.Amount;
            remainPrice += isInput ? value : -value;
            result.Add(new ArgWeightBalanceDto
            {
                Row = result.Count + 1,
                Date = item.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
                Time = item.Time,
                Serial = item.Serial,
                Type = item.BalanceType.GetDescription(),
                Price = item.Price,
                Input = isInput ? item.Amount : 0,
                InputPrice = isInput ? value : 0,
                Output = isInput ? 0 : item.Amount,
                OutputPrice = isInput ? 0 : value,
                Remain = remain,
                RemainPrice = remainPrice
            });
        }
        return result;
    }
}
