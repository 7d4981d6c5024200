using Newtonsoft.Json;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Production;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Argon;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Xunit;

namespace Velviria.Tests.Models;

public class ModelRulesTests
{
    [Fact]
    public void Shamsi_dates_follow_the_persian_calendar_and_the_format()
    {
        var nowruz = new DateTime(2024, 3, 20, 14, 5, 9);
        Assert.Equal("1403/01/01", nowruz.ConvertMiladiToShamsi());
        Assert.Equal("14:05 03/01/01", nowruz.ConvertMiladiToShamsi("HH:mm yy/MM/dd"));
        Assert.Equal("1402/12/29", nowruz.AddDays(-1).ConvertMiladiToShamsi("yyyy/MM/dd"));
    }

    [Fact]
    public void Numbers_are_grouped_and_rounded_as_asked()
    {
        Assert.Equal("1,234,568", 1234567.891m.ToStringNumber());
        Assert.Equal("1,234,567.89", 1234567.891m.ToStringNumber(2));
        Assert.Equal("1,500.25", 1500.2500m.ConvertDecimalToString());
        Assert.Equal("3", 3.000m.ConvertDecimalToString());
    }

    [Fact]
    public void Enum_models_list_every_member_with_its_name()
    {
        var items = EnumModel<WorkingDays>.Items;
        Assert.Equal(7, items.Count);
        Assert.Equal("Saturday", items[0].Name);
        Assert.True((WorkingDays.Saturday | WorkingDays.Friday).HasFlag(items.Last().Value));
        Assert.Equal("Cash", PaymentTypes.Cash.GetDescription());
    }

    [Fact]
    public void Balances_show_on_the_larger_side_only()
    {
        var dto = new FloatItemDto { TotalBedAmount = 500, TotalBesAmount = 200, RemainAmount = -1200 };
        Assert.Equal(300, dto.SubtractBedAmount);
        Assert.Equal(0, dto.SubtractBesAmount);
        Assert.Equal("1,200 بس", dto.Remain);
    }

    [Fact]
    public void Article_and_component_totals()
    {
        var article = new TrServiceFactorArticles { Price = 100, Quantity = 3, Discount = 20, Tax = 27, Avarez = 9 };
        Assert.Equal(316, article.FinalPrice);
        Assert.Equal(2, new ComponentDto { IsOriginal = true, Requirement = 12, BaseRequirement = 2, Quantity = 5 }.Extra);
        Assert.Equal(0, new ComponentDto { IsOriginal = false, Requirement = 12, BaseRequirement = 2, Quantity = 5 }.Extra);
    }

    [Fact]
    public void An_exchange_commission_is_read_with_its_serial_coin_and_fill()
    {
        var json = """{"id":"0f8fad5b-d9cb-469f-a165-70867728950e","coin":{"name":"NobitexArgon"},"commission":41000,"fill":{"id":"7c9e6679-7425-40de-944b-e07fc1f90ae7","price":4100000}}""";

        var commission = JsonConvert.DeserializeObject<ArgonCommissions>(json);

        Assert.Equal((Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e"), ArgonCoins.NobitexArgon, 41000m), (commission.Serial, commission.Coin, commission.Commission));
        Assert.Equal((Guid.Parse("7c9e6679-7425-40de-944b-e07fc1f90ae7"), 4100000m), (commission.Fill.Serial, commission.Fill.Price));
    }
}
