using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;

namespace Velviria.Tests.Shared;

// ConstValues (user, fiscal year) is static, so these tests run one at a time.
[Collection("ConstValues")]
public class SharedAccountServiceTests
{
    [Fact]
    public async Task A_persons_remain_sums_the_debits_and_credits_of_two_documents()
    {
        using var db = new SharedDb();
        var customers = db.Account("1301", "حساب های دریافتنی");
        var sales = db.Account("4101", "فروش");
        var cash = db.Account("1101", "صندوق");
        var service = db.Get<ISharedAccountService>();

        service.AddDoc(Doc(db, service.GetLatestDocUId() + 1, new DateTime(2024, 5, 1),
            Line(customers, ArticleNature.Debtor, 1000, db), Line(sales, ArticleNature.Creditor, 1000)));
        service.AddDoc(Doc(db, service.GetLatestDocUId() + 1, new DateTime(2024, 5, 10),
            Line(cash, ArticleNature.Debtor, 400), Line(customers, ArticleNature.Creditor, 400, db)));

        var remains = await service.GetAccountRemain(new AccFindRequest { From = new DateTime(2024, 4, 1), Until = new DateTime(2024, 5, 31) });
        var ali = Assert.Single(remains, a => a.FloatItemId == db.Ali.Id);
        Assert.Equal((1000m, 400m), (ali.TotalBed, ali.TotalBes));
        Assert.Equal(2, service.GetLatestDocUId());
    }

    [Fact]
    public async Task A_sell_factor_gets_a_balanced_voucher_at_average_cost_found_by_its_factor()
    {
        using var db = new SharedDb();
        var stock = db.Account("1401", "موجودی کالا");
        db.Save(new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.Sell, Account = db.Account("4101", "فروش") });
        db.Save(new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.Kala, Account = db.Account("5101", "بهای تمام شده") });
        var customers = db.Account("1301", "حساب های دریافتنی");
        var product = db.Product("شیر", stock);
        var factor = db.Sell(new DateTime(2024, 5, 1), (product, 2, 500));
        var service = db.Get<ISharedAccountService>();

        var doc = await service.AddSellDoc(factor, customers, [new FloatDocArticles { FloatItemId = db.Ali.Id, FloatGroupId = db.Group.Id }],
            new Dictionary<int, double> { [product.Id] = 300 });

        Assert.Same(doc, service.GetSellDoc(factor.Id));
        Assert.Equal(DocCats.SellFactor, doc.Cat);
        Assert.Equal(1600m, doc.Children.Where(a => a.Type == ArticleNature.Debtor).Sum(a => a.Amount));
        Assert.Equal(1600m, doc.Children.Where(a => a.Type == ArticleNature.Creditor).Sum(a => a.Amount));
        Assert.Contains(doc.Children, a => a.AccountId == stock.Id && a.Type == ArticleNature.Creditor && a.Amount == 600);
        var customerLine = Assert.Single(doc.Children, a => a.FloatDocArticles?.Any() == true);
        Assert.Equal((customers.Id, ArticleNature.Debtor, 1000m), (customerLine.AccountId, customerLine.Type, customerLine.Amount));
    }

    [Fact]
    public async Task Every_goods_line_and_the_supplier_line_of_a_buy_voucher_keep_the_person()
    {
        using var db = new SharedDb();
        var stock = db.Account("1401", "موجودی کالا");
        var suppliers = db.Account("3101", "حساب های پرداختنی");
        var factor = db.Buy(new DateTime(2024, 5, 1), (db.Product("شیر", stock), 2, 500), (db.Product("پنیر"), 1, 800));

        var doc = await db.Get<ISharedAccountService>().AddBuyDoc(factor, suppliers, [new FloatDocArticles { FloatItemId = db.Ali.Id, FloatGroupId = db.Group.Id }]);

        var stored = db.NewContext().AccDocArticles.Where(a => a.DocId == doc.Id).Select(a => new { a.AccountId, Floats = a.FloatDocArticles.Count }).ToList();
        Assert.Equal([(stock.Id, 1), (stock.Id, 1), (suppliers.Id, 1)], stored.Select(a => (a.AccountId, a.Floats)).OrderBy(a => a.AccountId == suppliers.Id));
    }

    [Fact]
    public async Task A_sell_voucher_cannot_be_made_while_the_sell_account_is_not_chosen()
    {
        using var db = new SharedDb();
        var factor = db.Sell(new DateTime(2024, 5, 1), (db.Product("شیر", db.Account("1401", "موجودی کالا")), 1, 500));

        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            db.Get<ISharedAccountService>().AddSellDoc(factor, db.Account("1301", "حساب های دریافتنی"), [], new Dictionary<int, double>()));
        Assert.Empty(db.NewContext().AccDocs);
    }

    [Fact]
    public void Removing_the_voucher_of_a_factor_that_has_none_fails()
    {
        using var db = new SharedDb();
        var factor = db.Sell(new DateTime(2024, 5, 1), (db.Product("شیر"), 1, 500));

        var response = db.Get<ISharedAccountService>().RemoveSellDoc(factor);

        Assert.Equal(ResponseStatus.Error, response.Status);
        Assert.Equal("سند این فاکتور یافت نشد", response.Message);
    }

    private static AccDocArticles Line(AccAccounts account, ArticleNature type, decimal amount, SharedDb person = null) => new()
    {
        AccountId = account.Id, Type = type, Amount = amount,
        FloatDocArticles = person is null ? null : [new FloatDocArticles { FloatItemId = person.Ali.Id, FloatGroupId = person.Group.Id }]
    };

    private static AccDocs Doc(SharedDb db, int uId, DateTime date, params AccDocArticles[] lines) => new()
    {
        UId = uId, DocDate = date, Desc = "سند " + uId, SaleMaliId = db.SaleMali.Id, UserId = db.User.Id, Status = DocStatus.Confirmed,
        Children = lines.Select((a, i) => { a.Row = i + 1; return a; }).ToList()
    };
}
