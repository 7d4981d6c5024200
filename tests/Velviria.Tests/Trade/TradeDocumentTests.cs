using Microsoft.EntityFrameworkCore;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Xunit;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;

namespace Velviria.Tests.Trade;

[Collection("ConstValues")]
public class TradeDocumentTests
{
    private static readonly DateTime Day1 = new(2024, 5, 1), Day2 = new(2024, 5, 2), Day3 = new(2024, 5, 3), Day4 = new(2024, 5, 4);

    [Fact]
    public async Task A_sell_factor_lowers_stock_on_hand_by_its_quantities()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        db.Opening(milk, db.Main, 10, 100);
        db.Buy(Day1, db.Main, (milk, 5, 120));
        var mojudi = db.Get<IMojudiService>();
        var before = (await mojudi.GetProductMojudi(new MojudiFindRequest { ProductId = milk.Id })).Mojudi;

        var factor = await db.Sell(Day2, db.Main, (milk, 3, 200));

        Assert.Equal(15, before);
        Assert.Equal(12, (await mojudi.GetProductMojudi(new MojudiFindRequest { ProductId = milk.Id })).Mojudi);
        Assert.Equal(1, factor.UId);
        Assert.Equal(2, db.Get<ISellService>().GetLatestSellFactorUId());
    }

    [Fact]
    public async Task A_buy_then_a_sell_gives_the_average_price_the_service_computes()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        db.Buy(Day1, db.Main, (milk, 10, 100));
        db.Buy(Day2, db.Main, (milk, 10, 130));
        await db.Sell(Day3, db.Main, (milk, 5, 200));
        db.Buy(Day4, db.Main, (milk, 5, 160));
        var avg = db.Get<IAvgPriceService>();

        // 20 at 115; the sale keeps 115 for the 15 left; 5 more at 160 give (1725 + 800) / 20.
        Assert.Equal(115, (await avg.GetAvgPrices(new AvgPriceRequest { ProductIds = [milk.Id], EndDate = Day3 }))[milk.Id], 6);
        Assert.Equal(126.25, (await avg.GetAvgPrices(new AvgPriceRequest { ProductIds = [milk.Id], EndDate = Day4 }))[milk.Id], 6);
        Assert.Equal(20, (await avg.GetProductMojudis(new AvgPriceRequest { ProductIds = [milk.Id] }))[milk.Id]);
    }

    [Fact]
    public async Task The_correction_moves_a_same_day_buy_ahead_of_each_sale_that_would_make_stock_negative()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        await db.Sell(Day1, db.Main, (milk, 2, 200));
        db.Buy(Day1, db.Main, (milk, 2, 100)).Time = new TimeSpan(11, 0, 0);
        await db.Sell(Day2, db.Main, (milk, 2, 200));
        db.Buy(Day2, db.Main, (milk, 2, 100)).Time = new TimeSpan(11, 0, 0);
        db.Context.SaveChanges();

        var rows = await db.Get<IAvgPriceService>().GetCorrectionAvgPrices([milk.Id], null, null);

        Assert.Equal([TransactionTypes.PDS, TransactionTypes.SDS, TransactionTypes.PDS, TransactionTypes.SDS], rows.Select(a => a.TxType));
    }

    [Fact]
    public async Task Returns_bring_sold_goods_back_take_bought_goods_out_and_book_a_balanced_voucher()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        db.Cat.RelatedAccount = db.Account("1401", "موجودی کالا");
        foreach (var (type, code) in new[] { (SelectedAccountTypes.BackOfSell, "4102"), (SelectedAccountTypes.ReceivableDetail, "1301"), (SelectedAccountTypes.TransactionCash, "1101") })
            db.Context.Add(new AccSelectedAccounts { SelectedAccountType = type, Account = db.Account(code, code) });
        db.Context.SaveChanges();
        db.Buy(Day1, db.Main, (milk, 10, 100));
        var sold = await db.Sell(Day2, db.Main, (milk, 4, 150));
        var sellService = db.Get<ISellService>();

        await sellService.CreateBackOfSell(new TrBackOfSells
        {
            SellFactorId = sold.Id, Date = Day3, UserId = db.User.Id, SaleMaliId = db.SaleMali.Id,
            Articles = [new TrBackOfSellArticles { SellFactorArticleId = sold.Articles.First().Id, Quantity = 1, Price = 150, TotalPrice = 150, FinalPrice = 150 }]
        });
        db.Get<IBuyService>().InsertBackOfBuy(new TrBackOfBuys
        {
            UId = db.Get<IBuyService>().GetLatestBackOfBuyUId(), CustomerId = db.Ali.Id, Date = Day4, UserId = db.User.Id, SaleMaliId = db.SaleMali.Id,
            Articles = [new TrBackOfBuysArticles { Row = 1, ProductId = milk.Id, Quantity = 2, Price = 100, TotalPrice = 200, FinalPrice = 200, UnitId = db.Unit.Id, UserUnitId = db.Unit.Id, WarehouseId = db.Main.Id }]
        });

        // 10 bought, 4 sold, 1 returned by the customer, 2 returned to the supplier.
        Assert.Equal(5, (await db.Get<IAvgPriceService>().GetProductMojudis(new AvgPriceRequest { ProductIds = [milk.Id] }))[milk.Id]);
        Assert.Equal(sold.Id, (await sellService.GetBackOfSell(sold.Id)).BackOfSell.SellFactorId);
        var voucher = db.NewContext().AccDocs.Include(a => a.Children)
            .Single(a => a.DocReferences.Any(r => r.DocReferenceType == DocReferenceTypes.BackOfSell));
        // The goods come back at their average cost (100) and the customer is credited the sale price.
        Assert.Equal(new[] { 100m, 100m, 150m, 150m }, voucher.Children.Select(a => a.Amount).OrderBy(a => a));
        Assert.Equal(voucher.Children.Where(a => a.Type == ArticleNature.Create).Sum(a => a.Amount),
                     voucher.Children.Where(a => a.Type == ArticleNature.Invoice).Sum(a => a.Amount));
    }

    [Fact]
    public async Task A_transfer_moves_stock_between_warehouses_at_the_average_price()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        db.Opening(milk, db.Main, 10, 100);
        var sellService = db.Get<ISellService>();
        var avg = db.Get<IAvgPriceService>();

        var transfer = await sellService.AddWarehouseTransfer(new TrWarehouseTransfers
        {
            UId = sellService.GetLatestWarehouseTransferUId(), SourceWarehouseId = db.Main.Id, DestinationWarehouseId = db.Shop.Id,
            Date = Day1, UserId = db.User.Id, SaleMaliId = db.SaleMali.Id,
            TransferArticles = [new TrWarehouseTransferArticles { Row = 1, ProductId = milk.Id, Quantity = 4, UnitId = db.Unit.Id, UserUnitId = db.Unit.Id }]
        }, await avg.GetAvgPrices(new AvgPriceRequest { ProductIds = [milk.Id], EndDate = Day1 }));

        Assert.Equal(100, db.NewContext().TrWarehouseTransferArticles.Single(a => a.WarehouseTransferId == transfer.Id).Price);
        Assert.Equal(6, (await avg.GetProductMojudis(new AvgPriceRequest { ProductIds = [milk.Id], WarehouseId = db.Main.Id }))[milk.Id]);
        Assert.Equal(4, (await avg.GetProductMojudis(new AvgPriceRequest { ProductIds = [milk.Id], WarehouseId = db.Shop.Id }))[milk.Id]);
        Assert.Equal(10, (await avg.GetProductMojudis(new AvgPriceRequest { ProductIds = [milk.Id] }))[milk.Id]);
    }

    [Fact]
    public async Task A_warehouse_issue_lowers_stock_and_waits_for_its_voucher()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        db.Opening(milk, db.Main, 10, 100);
        var sellService = db.Get<ISellService>();

        var issue = await sellService.InsertWarehouseFactor(new TrWarehouseFactors
        {
            UId = sellService.GetLatestWarehouseFactorUId(), Date = Day1, UserId = db.User.Id, SaleMaliId = db.SaleMali.Id, HasDoc = false,
            WarehouseFactorArticles = [new TrWarehouseFactorArticles { Row = 1, ProductId = milk.Id, Quantity = 3, Price = 100, UnitId = db.Unit.Id, UserUnitId = db.Unit.Id, WarehouseId = db.Main.Id }]
        });

        Assert.Equal(7, (await db.Get<IAvgPriceService>().GetProductMojudis(new AvgPriceRequest { ProductIds = [milk.Id] }))[milk.Id]);
        Assert.Equal([issue.Id], (await sellService.GetUncompleteWarehouseFactors()).Select(a => a.WarehouseFactor.Id));
    }

    [Fact]
    public async Task Changing_a_price_level_by_a_percent_touches_only_the_chosen_side()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        var retail = new TrPriceTypes { Name = "خرده" };
        db.Context.AddRange(retail,
            new TrProductPrices { ProductId = milk.Id, PriceType = retail, PriceSide = PriceSides.Buy, Price = 200 },
            new TrProductPrices { ProductId = milk.Id, PriceType = retail, PriceSide = PriceSides.Sell, Price = 300 });
        db.Context.SaveChanges();
        var products = db.Get<IProductService>();

        await products.ChangeProductPrices(await products.GetProducts(), retail.Id, true, 10, false, true);

        var stored = db.NewContext().TrProductPrices.Where(a => a.ProductId == milk.Id).ToDictionary(a => a.PriceSide, a => a.Price);
        Assert.Equal(200, stored[PriceSides.Buy]);
        Assert.Equal(330, stored[PriceSides.Sell]);
    }
}
