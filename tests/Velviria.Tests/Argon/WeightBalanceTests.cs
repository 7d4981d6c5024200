using Velviria.Models.Enums.Argon;
using Velviria.Projects.Argon.Data.Models.Find;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Xunit;

namespace Velviria.Tests.Argon;

[Collection("ConstValues")]
public class WeightBalanceTests
{
    private static readonly DateTime day = new(2024, 6, 1);

    [Fact]
    public async Task A_persons_weight_balance_runs_over_buys_sells_commissions_and_offsets_in_time_order()
    {
        using var db = new ArgonDb();
        db.Offset(db.Sara, db.Ali, day.AddDays(2).AddHours(9), 0.3m, 400);
        db.Buy(db.Ali, day.AddDays(1).AddHours(9), 0.5m, 4_200);
        db.Sell(db.Ali, day.AddHours(10), 2, 4_000);
        db.Commission(db.Ali, day.AddDays(1).AddHours(10), 0.01m, 410);
        db.Commission(db.Ali, day.AddDays(1).AddHours(11), 0.002m, 410, ArgonCommissionTypes.Referral);
        db.Offset(db.Ali, db.Sara, day.AddDays(2).AddHours(8), 1, 400);
        db.Sell(db.Sara, day.AddHours(10), 5, 4_000);
        db.Commission(db.Ali, day.AddDays(4), 1, 410);

        var rows = await db.Get<IBalanceService>().GetPersonBalance(new PersonFindRequest { From = day, Until = day.AddDays(2), PersonId = db.Ali.Id });

        Assert.Equal(["خرید", "فروش", "کمیسیون خرید", "کمیسیون رفرال", "تهاتر خریدار", "تهاتر فروشنده"], rows.Select(a => a.Type));
        Assert.Equal([2m, 0, 0, 0.002m, 1, 0], rows.Select(a => a.Input));
        Assert.Equal([0m, 0.5m, 0.01m, 0, 0, 0.3m], rows.Select(a => a.Output));
        // Offset and commission prices come from the exchange in tomans and are turned into rials.
        Assert.Equal([8_000m, 2_100, 41, 8.2m, 4_000, 1_200], rows.Select(a => a.InputPrice + a.OutputPrice));
        Assert.Equal(2.192m, rows[^1].Remain);
        Assert.Equal(8_000m - 2_100 - 41 + 8.2m + 4_000 - 1_200, rows[^1].RemainPrice);
        Assert.Equal("1403/03/12", rows[0].Date);
    }
}
