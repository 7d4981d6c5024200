using Microsoft.EntityFrameworkCore;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Enums;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Xunit;
using ProductTypes = Velviria.Projects.Argon.Data.Models.Enums.ProductTypes;
using TxTypes = Velviria.Projects.Argon.Data.Models.Enums.TxTypes;

namespace Velviria.Tests.Argon;

/// <summary>
/// The repository paths that the gold exchange's screens (024) take and the data tests leave:
/// the settings screen, the sell factor list, a factor's commission document and the offset monitor.
/// </summary>
[Collection("ConstValues")]
public class ArgonScreenTests
{
    private static readonly DateTime day = new(2024, 6, 1, 10, 0, 0);

    [Fact]
    public async Task The_settings_screen_keeps_one_row_and_reads_the_last_saved_settings_back_over_the_defaults()
    {
        using var db = new ArgonDb();
        var repo = db.Get<IArgonRepo>();
        SettingDto Settings(AccAccounts bed) => new()
        {
            Setting = new CommonSetting(db.SaleMali.Id, db.User.Id, 1, db.Ali.Id),
            Products = new() { { ProductTypes.OutCom, new Product(db.Gold.Id, 1, db.Gold.CatId) } },
            Services = new() { { ServiceTypes.OutCom, new Service(3) } },
            TransactionSettings = [new(TxTypes.Receive, bed.Id, db.Cash.Id, true, PersonSides.Bed, 7), new(TxTypes.Referral, db.Cash.Id, bed.Id)]
        };

        Assert.Null(await repo.GetSettings());
        await repo.InsertSettings(Settings(db.Cash));
        await repo.InsertSettings(Settings(db.Bank));
        var read = await repo.GetSettings();

        Assert.Equal(1, await db.Context.Set<ArgSettings>().CountAsync());
        Assert.Equal((db.SaleMali.Id, db.Ali.Id, db.Gold.Id, 3), (read.Setting.SaleMaliId, read.Setting.RobotId, read.Products[ProductTypes.OutCom].ProductId, read.Services[ServiceTypes.OutCom].ServiceId));
        // The stored Receive entry wins over the default one of the same type.
        var receive = Assert.Single(read.TransactionSettings, a => a.TxType == TxTypes.Receive);
        Assert.Equal((db.Bank.Id, true, PersonSides.Bed, 7), (receive.BedAccountId, receive.HasPerson, receive.PersonSide, receive.PersonGroupId));
    }

    [Fact]
    public async Task The_settings_lists_offer_leaf_accounts_categories_with_products_and_person_groups()
    {
        using var db = new ArgonDb();
        var parent = db.Save(new AccAccounts { Code = "11", Desc = "دارایی" });
        db.Bank.Parent = parent;
        db.Save(new TrCats { Name = "خالی" });
        db.Save(new FloatGroups { Name = "پروژه ها", FloatType = FloatTypes.Project });
        var users = db.Save(new FloatGroups { Name = "کاربران", FloatType = FloatTypes.Person });
        var repo = db.Get<IArgonRepo>();

        Assert.Equal(["1101", "2101"], (await repo.GetAccounts()).Select(a => a.Code).Order());
        Assert.Equal("طلا", Assert.Single(await repo.GetCats()).Products.Single().Name);
        Assert.Equal(users.Id, Assert.Single(await repo.GetPersonGroups()).Id);
    }

    [Fact]
    public async Task Sell_factors_of_the_range_are_listed_with_numbered_articles_and_counted()
    {
        using var db = new ArgonDb();
        var kept = db.Sell(db.Ali, day, 2, 4_000);
        db.Sell(db.Sara, day.AddDays(3), 1, 4_000);
        db.Buy(db.Ali, day, 1, 4_000);
        db.Offset(db.Ali, db.Sara, day, 1, 400);
        var repo = db.Get<IArgonRepo>();
        var request = new SellFactorFindRequest { FromDate = day.Date, UntilDate = day.Date };

        var factor = Assert.Single(await repo.GetAllSellFactors(request));

        Assert.Equal((kept.Serial, "علی", 1, 2m), (factor.SellFactor.Serial, factor.SellFactor.Customer.Name, factor.Articles.Single().Row, factor.Articles.Single().Article.Quantity));
        Assert.Equal((1, 2), (repo.GetAllSellFactorsCount(request), repo.GetAllSellFactorsCount(new SellFactorFindRequest())));
    }

    [Fact]
    public async Task A_factors_commission_document_is_found_by_serial_under_the_sale_commission_subject_and_none_gives_null()
    {
        using var db = new ArgonDb();
        var serial = Guid.NewGuid().ToString();
        var group = db.Save(new FloatGroups { Name = "کاربران", FloatType = FloatTypes.Person });
        AccDocs Doc(string subject, int uid) => db.Save(new AccDocs
        {
            UId = uid, DocDate = day, Subject = subject, Serial = serial, SaleMali = db.SaleMali, User = db.User,
            Children = [new AccDocArticles { Account = db.Cash, Type = ArticleNature.Creditor, Amount = 41, FloatDocArticles = [new FloatDocArticles { FloatItem = db.Ali, FloatGroup = group }] }]
        });
        Doc("هجینگ", 11);
        Doc("کمیسیون فروش", 12);
        var repo = db.Get<IArgonRepo>();

        var doc = await repo.GetCommissionDoc(serial);

        Assert.Equal(12, await repo.GetCommissionDocUId(serial));
        Assert.Equal((12, "0012345678"), (doc.UId, doc.Children.Single().FloatDocArticles.Single().FloatItem.Person.NationalCode));
        Assert.Null(await repo.GetCommissionDocUId("none"));
        Assert.Null(await repo.GetCommissionDoc("none"));
    }

    [Fact]
    public async Task The_offset_monitor_reads_the_offsets_of_the_range_by_calendar_day()
    {
        using var db = new ArgonDb();
        var first = db.Offset(db.Ali, db.Sara, day.Date, 1, 400);
        var last = db.Offset(db.Sara, db.Ali, day.AddDays(1).Date.AddHours(23.9), 1, 400);
        db.Offset(db.Ali, db.Sara, day.AddDays(2).Date, 1, 400);

        var offsets = await db.Get<IArgonRepo>().GetOffsets(new SellFactorFindRequest { FromDate = day.Date, UntilDate = day.AddDays(1).Date });

        Assert.Equal(new[] { first.Serial, last.Serial }.Order(), offsets.Select(a => a.Serial).Order());
    }
}
