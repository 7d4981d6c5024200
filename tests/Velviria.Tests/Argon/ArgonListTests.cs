using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Argon;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.General;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Xunit;

namespace Velviria.Tests.Argon;

[Collection("ConstValues")]
public class ArgonListTests
{
    private static readonly DateTime day = new(2024, 6, 1, 10, 0, 0);

    [Fact]
    public async Task The_exchange_users_are_the_persons_with_their_national_code_and_mobile()
    {
        using var db = new ArgonDb();
        db.Save(new FloatItems { Name = "پروژه", FloatType = FloatTypes.Project });

        var persons = await db.Get<IPersonService>().GetPersons();
        var byItem = await db.Get<IArgonRepo>().GetPersons([db.Sara.Id]);

        Assert.Equal([("علی", "0012345678", "09120000001"), ("سارا", "0087654321", "09120000002")],
            persons.OrderBy(a => a.Id).Select(a => (a.Name, a.NationalCode, a.Mobile)));
        Assert.Equal("سارا", Assert.Single(byItem).FloatItem.Name);
        Assert.Equal("0012345678", (await db.Get<IArgonRepo>().GetPerson(db.Ali.Id)).NationalCode);
    }

    [Fact]
    public async Task Buy_factors_are_found_by_date_and_person_in_the_current_year_with_their_articles_and_seller()
    {
        using var db = new ArgonDb();
        var kept = db.Buy(db.Ali, day, 2.5m, 40_000_000);
        db.Buy(db.Sara, day, 1, 40_000_000);
        db.Buy(db.Ali, day.AddDays(5), 1, 40_000_000);
        db.Buy(db.Ali, day, 1, 40_000_000, saleMali: db.Save(new MainSaleMali { UID = 2, Desc = "1404" }));
        var repo = db.Get<IArgonRepo>();
        var request = new SellFactorFindRequest { FromDate = day.Date, UntilDate = day.Date, PersonId = db.Ali.Id };

        var factor = Assert.Single(await repo.GetAllBuyFactors(request));

        Assert.Equal(kept.Serial, factor.BuyFactor.Serial);
        Assert.Equal(2.5m, Assert.Single(factor.BuyFactor.BuyFactorArticles).Quantity);
        Assert.Equal(("علی", "0012345678"), (factor.BuyFactor.Customer.Name, factor.BuyFactor.Customer.Person.NationalCode));
        Assert.Equal(1, repo.GetAllBuyFactorsCount(request));
        Assert.Equal(2, (await repo.GetAllBuyFactors(new SellFactorFindRequest { Skip = 1, Take = 2 })).Count());
    }

    [Fact]
    public async Task Commissions_are_paged_newest_first_with_their_person_date_and_coin()
    {
        using var db = new ArgonDb();
        db.Commission(db.Ali, day, 0.01m, 4_000_000);
        db.Commission(db.Sara, day.AddHours(2), 0.02m, 4_000_000, ArgonCommissionTypes.Referral);
        db.Commission(db.Ali, day.AddHours(1), 0.03m, 4_000_000);

        var first = await db.Get<ICommissionService>().GetCommissions(new ListFindRequest(1, 2));
        var second = await db.Get<ICommissionService>().GetCommissions(new ListFindRequest(2, 2));

        Assert.Equal((2, 3), (first.TotalPages, first.TotalCount));
        Assert.Equal([0.02m, 0.03m], first.Items.Select(a => a.Commission));
        Assert.Equal(0.01m, Assert.Single(second.Items).Commission);
        var top = first.Items[0];
        Assert.Equal(("سارا", "1403/03/12", new TimeSpan(12, 0, 0), "NobitexArgon", "Referral"),
            (top.Person.Name, top.Date, top.Time, top.Coin, top.CommissionType));
    }

    [Fact]
    public async Task Offsets_are_paged_latest_trade_first_with_buyer_and_seller()
    {
        using var db = new ArgonDb();
        db.Offset(db.Ali, db.Sara, day, 1.5m, 4_000_000);
        var latest = db.Offset(db.Sara, db.Ali, day.AddDays(1), 0.5m, 4_100_000);

        var page = await db.Get<IOffsetService>().GetOffsets(new ListFindRequest(1, 10));

        Assert.Equal([latest.Serial, page.Items[1].Serial], page.Items.Select(a => a.Serial));
        Assert.Equal(("سارا", "علی", 0.5m, "1403/03/13"), (page.Items[0].Buyer.Name, page.Items[0].Seller.Name, page.Items[0].Amount, page.Items[0].Date));
    }

    [Fact]
    public async Task Payments_and_receipts_of_the_current_year_in_the_range_are_listed_with_their_articles_but_not_deleted_ones()
    {
        using var db = new ArgonDb();
        ExPaymentArticles PayTo(FloatItems person, decimal price, string peygiri) =>
            new() { Price = price, PeygiriNum = peygiri, Person = person, FromAccount = db.Bank, ToAccount = db.Cash };
        db.Save(new ExPayments { Date = day, User = db.User, SaleMali = db.SaleMali, PaymentArticles = [PayTo(db.Ali, 5_000_000, "11"), PayTo(db.Sara, 7_000_000, "12")] });
        db.Save(new ExPayments { Date = day, User = db.User, SaleMali = db.SaleMali, IsDeleted = true, PaymentArticles = [PayTo(db.Ali, 1, "13")] });
        db.Save(new ExPayments { Date = day.AddDays(3), User = db.User, SaleMali = db.SaleMali, PaymentArticles = [PayTo(db.Ali, 1, "14")] });
        var group = db.Save(new FloatGroups { Name = "کاربران", FloatType = FloatTypes.Person });
        foreach (var date in new[] { day, day, day.AddDays(3) })
            db.Save(new ExReceives { Date = date, User = db.User, SaleMali = db.SaleMali, ReceiveArticles = [new() { Price = 3_000_000, PeygiriNum = "21", Person = db.Ali, FloatGroup = group, FromAccount = db.Cash, ToAccount = db.Bank }] });
        var repo = db.Get<IArgonRepo>();
        var range = new FindRequest { From = day.Date, Until = day.Date };

        var payment = Assert.Single(await repo.GetPayments(range));
        var receives = await repo.GetReceives(range);

        Assert.Equal([("11", 5_000_000m, "علی"), ("12", 7_000_000m, "سارا")], payment.Articles.Select(a => (a.PaymentArticle.PeygiriNum, a.PaymentArticle.Price, a.PaymentArticle.Person.Name)));
        Assert.Equal(2, receives.Count());
        Assert.Equal("علی", receives.First().Articles.Single().ReceiveArticle.Person.Name);
        // The count is every receipt in the date range, whatever the page asked for.
        Assert.Equal(2, repo.GetReceivesCount(new FindRequest { From = day.Date, Until = day.Date, Skip = 1, Take = 5 }));
    }

    [Fact]
    public void The_receipts_count_is_the_total_of_the_range_over_all_pages()
    {
        using var db = new ArgonDb();
        foreach (var date in new[] { day, day, day, day.AddDays(3) })
            db.Save(new ExReceives { Date = date, User = db.User, SaleMali = db.SaleMali });

        Assert.Equal(3, db.Get<IArgonRepo>().GetReceivesCount(new FindRequest { From = day.Date, Until = day.Date, Skip = 2, Take = 2 }));
    }

    [Fact]
    public async Task Hedging_documents_are_paged_by_date_with_their_articles_and_persons()
    {
        using var db = new ArgonDb();
        var group = db.Save(new FloatGroups { Name = "کاربران", FloatType = FloatTypes.Person });
        AccDocs Doc(DateTime date, string subject) => db.Save(new AccDocs
        {
            DocDate = date, Subject = subject, Serial = Guid.NewGuid().ToString(), SaleMali = db.SaleMali, User = db.User,
            Children = [new AccDocArticles { Account = db.Cash, Type = ArticleNature.Debtor, Amount = 900, FloatDocArticles = [new FloatDocArticles { FloatItem = db.Ali, FloatGroup = group }] },
                        new AccDocArticles { Account = db.Bank, Type = ArticleNature.Creditor, Amount = 900 }]
        });
        var later = Doc(day.AddDays(1), "هجینگ");
        var earlier = Doc(day, "هجینگ");
        Doc(day, "کمیسیون رفرال");
        var repo = db.Get<IArgonRepo>();
        var request = new ArgonDocFindRequest { Subject = "هجینگ", Skip = 0, Take = 1 };

        var page = Assert.Single(await repo.GetDocs(request));

        Assert.Equal(2, repo.GetAllDocsCount(request));
        Assert.Equal((earlier.Serial, 900m), (page.Doc.Serial, page.TotalAmount));
        // The list shows the date without its time; the document itself keeps it.
        Assert.Equal((day.Date, day), (page.Doc.DocDate, earlier.DocDate));
        Assert.Equal(db.Ali.Id, page.Doc.Children.SelectMany(a => a.FloatDocArticles).Single().FloatItemId);
    }
}
