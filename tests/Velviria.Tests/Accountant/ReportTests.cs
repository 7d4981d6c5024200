using System.Globalization;
using Velviria.Models.Dtos;
using Velviria.Models.Enums.Entities;
using Xunit;
using static Velviria.Tests.Accountant.AccountantDb;

namespace Velviria.Tests.Accountant;

// One sale to Ali (1000), his payment in cash (600) and the rent paid in cash (400).
[Collection("ConstValues")]
public class ReportTests
{
    private static readonly DateTime May1 = new(2024, 5, 1), May10 = new(2024, 5, 10), June1 = new(2024, 6, 1);

    private static async Task<AccountantDb> Seeded()
    {
        var db = new AccountantDb();
        await db.Doc(May1, Line(db.Customers, ArticleNature.Bed, 1000, db.Ali, db.Customer), Line(db.SalesGoods, ArticleNature.Bes, 1000));
        await db.Doc(May10, Line(db.Cash, ArticleNature.Bed, 600), Line(db.Customers, ArticleNature.Bes, 600, db.Ali, db.Customer));
        await db.Doc(June1, Line(db.Rent, ArticleNature.Bed, 400), Line(db.Cash, ArticleNature.Bes, 400));
        return db;
    }

    [Fact]
    public async Task The_trial_balance_sums_each_level_and_balances_and_profit_and_loss_ends_at_the_result()
    {
        using var db = await Seeded();

        var taraz = (await db.Docs.GetTarazReport(May1, June1)).ToList();
        var roots = taraz.Where(a => !a.Account.StartsWith("\t")).ToList();
        Assert.Equal(roots.Sum(a => a.BedAmount), roots.Sum(a => a.BesAmount));
        Assert.Equal((1600m, 1000m), (taraz.Single(a => a.Code == "11").BedAmount, taraz.Single(a => a.Code == "11").BesAmount));
        Assert.Equal("\t\tصندوق", taraz.Single(a => a.Code == "1101").Account);

        var pl = (await db.Accounts.GetReviewAccountsForPLReport(May1, June1)).Payload.ToList();
        Assert.Equal(["41", "61"], pl.Select(a => a.Account.Code));
        Assert.Equal(-600m, pl.Last().FinalRemainValue);
        var seasons = (await db.Accounts.GetReviewSeasons()).Payload.ToList();
        Assert.Equal((1000m, 400m), (seasons.Single(a => a.Season == Seasons.Spring).TotalBesAmount, seasons.Single(a => a.Season == Seasons.Spring).TotalBedAmount));
    }

    [Fact]
    public async Task The_ledgers_carry_the_balance_forward_and_the_journal_and_summary_go_by_kol_account()
    {
        using var db = await Seeded();

        var ledger = (await db.Repo.GetLedgerReport(new DocFindRequest { From = May10, WithPreAmount = true }, db.Current, [])).ToList();
        Assert.Equal(("منقول از قبل", 1000m), (ledger[0].Description, ledger[0].BedAmount));
        Assert.Equal(4, ledger.Count);

        var kol = (await db.Accounts.GetKolLedger(May1, June1)).Where(a => a.AccountCode == "11").ToList();
        Assert.Equal([1000m, 1000m, 600m], kol.Select(a => a.RemainBed));

        var journal = (await db.Accounts.GetDailyReport(May10, May10)).Single();
        Assert.Equal([("11", ArticleNature.Bed, 600m), ("11", ArticleNature.Bes, 600m)], journal.Articles.Select(a => (a.Article.Account.Code, a.Article.Type, a.Article.Amount)));

        var month = new PersianCalendar().GetMonth(May1);
        var summary = (await db.Accounts.GetTotalBalance(month, false, false, false)).ToList();
        Assert.Equal([("11", 1600m, 600m), ("41", 0m, 1000m)], summary.Select(a => (a.AccountCode, a.TotalBed, a.TotalBes)));
    }

    [Fact]
    public async Task A_floats_statement_and_its_group_totals_matrix_lines_and_review_lines_name_the_person()
    {
        using var db = await Seeded();

        var statement = (await db.Repo.GetFloatReviewReport(new DocFindRequest { PersonId = db.Ali.Id })).ToList();
        Assert.Equal([(1000m, 0m), (0m, 600m)], statement.Select(a => (a.BedAmount, a.BesAmount)));
        var group = Assert.Single(await db.Repo.GetGroupReviewReport(new Velviria.Models.Dtos.AccFindRequest { PersonGroupId = db.Customer.Id }, FloatTypes.Person));
        Assert.Equal(("علی", 400m), (group.FloatItemName, group.RemainAmount));

        var matrix = (await db.Docs.GetMatrixReport(May1, June1, "11")).ToList();
        Assert.Equal(4, matrix.Count);
        Assert.Equal(2, matrix.Count(a => a.Person == "علی"));

        var review = await db.Repo.GetLedgerArticles(new DocFindRequest(), db.Customers, false);
        Assert.All(review, a => Assert.Equal("علی", a.Person));
    }

    [Fact]
    public async Task An_activitys_statement_holds_only_that_activitys_lines()
    {
        using var db = await Seeded();
        var works = new Velviria.Models.Entities.FloatGroups { Name = "فعالیت ها", FloatType = FloatTypes.Activity };
        var build = new Velviria.Models.Entities.FloatItems { Name = "ساخت", FloatType = FloatTypes.Activity };
        db.Context.AddRange(works, build);
        await db.Context.SaveChangesAsync();
        await db.Doc(June1, Line(db.Rent, ArticleNature.Bed, 50, build, works), Line(db.Cash, ArticleNature.Bes, 50));

        var statement = await db.Repo.GetFloatReviewReport(new DocFindRequest { ActivityId = build.Id, ActivityGroupId = works.Id });
        Assert.Equal([(50m, 0m)], statement.Select(a => (a.BedAmount, a.BesAmount)));
    }
}
