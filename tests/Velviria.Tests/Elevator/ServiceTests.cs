using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Elevator;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Models.Inputs;
using Xunit;

namespace Velviria.Tests.Elevator;

[Collection("ConstValues")]
public class ServiceTests
{
    [Fact]
    public async Task A_submitted_service_stores_its_articles_and_balanced_voucher_and_marks_the_plan()
    {
        using var db = new ElevatorDb();
        var (income, customers) = db.VoucherAccounts();
        db.Context.Add(new AccDocs { UId = 41, DocDate = new DateTime(2024, 4, 1), SaleMaliId = db.SaleMali.Id, UserId = db.User.Id });
        var date = new DateTime(2024, 5, 1);
        var ali = db.Person("علی");
        var reza = db.Person("رضا");
        var serviceman = await db.Serviceman("حسن");
        await db.Service.AddCustomerToPlan(ali.Id, date);
        await db.Service.AddCustomerToPlan(reza.Id, date);
        Assert.Equal(1, await db.Service.GetNextServiceUId());

        // As the add-service screen submits it: one article per customer at its contract price.
        var service = new ElService
        {
            Date = date, UId = 1, ServicemanId = serviceman.Id, Serviceman = serviceman, Status = ElServiceStatuses.Init,
            Articles =
            [
                new() { Customer = ali, CustomerId = ali.Id, Price = 300 },
                new() { Customer = reza, CustomerId = reza.Id, Price = 200 },
            ]
        };
        service.Doc = await db.Service.GenerateServiceDoc(service);
        await db.Service.InsertService(service);

        using var read = db.NewContext();
        var doc = await read.AccDocs.Include(a => a.Children).ThenInclude(a => a.FloatDocArticles).SingleAsync(a => a.Id == service.DocId);
        Assert.Equal(42, doc.UId);
        var lines = doc.Children.OrderBy(a => a.Row).ToList();
        // The customers' lines (debit, tagged with each customer in group 1) first, then the income lines (credit).
        Assert.Equal([1, 2, 3, 4], lines.Select(a => a.Row));
        Assert.Equal([(customers.Id, ArticleNature.Bed, 300m), (customers.Id, ArticleNature.Bed, 200m), (income.Id, ArticleNature.Bes, 300m), (income.Id, ArticleNature.Bes, 200m)],
            lines.Select(a => (a.AccountId, a.Type, a.Amount)));
        Assert.Equal([(1, ali.FloatItemId), (1, reza.FloatItemId)], lines.Take(2).Select(a => (a.FloatDocArticles.Single().FloatGroupId, a.FloatDocArticles.Single().FloatItemId)));
        Assert.Empty(lines[2].FloatDocArticles);
        Assert.All(await read.ElServicePlans.ToListAsync(), a => Assert.Equal((true, serviceman.Id), (a.IsAdded, a.ServicemanId)));
        Assert.Equal(2, await db.Service.GetNextServiceUId());

        var stored = await db.Service.GetService(service.Id);
        Assert.Equal(["علی", "رضا"], stored.Articles.Select(a => a.Customer.FloatItem.Name));
        Assert.Equal("حسن", stored.Serviceman.Person.FloatItem.Name);
        Assert.Equal([ali.Id, reza.Id], await db.Service.GetCustomersThatHasServiceInDate(date, [ali.Id, reza.Id, 999]));
    }

    [Fact]
    public async Task A_service_cannot_get_a_voucher_without_a_selected_float_account()
    {
        using var db = new ElevatorDb();
        db.Context.Add(new TrServices { Name = "سرویس", Account = db.Account("6101", "درآمد"), Unit = new TrUnits { Name = "عدد" } });
        await db.Context.SaveChangesAsync();
        var ali = db.Person("علی");
        var serviceman = await db.Serviceman("حسن");
        var service = new ElService { Date = new DateTime(2024, 5, 1), Serviceman = serviceman, Articles = [new() { Customer = ali, Price = 300 }] };

        await Assert.ThrowsAsync<InvalidOperationException>(() => db.Service.GenerateServiceDoc(service));
    }

    [Fact]
    public async Task Saving_a_service_frees_the_servicemans_earlier_marks_of_that_day_before_marking_its_customers()
    {
        using var db = new ElevatorDb();
        var date = new DateTime(2024, 5, 1);
        var ali = db.Person("علی");
        var reza = db.Person("رضا");
        var serviceman = await db.Serviceman("حسن");
        await db.Service.AddCustomerToPlan(ali.Id, date);
        await db.Service.AddCustomerToPlan(reza.Id, date);
        var service = await db.Visit(serviceman, date, ElServiceStatuses.Init, (ali, false), (reza, false));
        await db.Service.UpdateService(await db.Service.GetService(service.Id));
        Assert.Equal(2, await db.NewContext().ElServicePlans.CountAsync(a => a.IsAdded));

        var edited = await db.Service.GetService(service.Id);
        edited.Articles.Remove(edited.Articles.Single(a => a.CustomerId == reza.Id));
        await db.Service.UpdateService(edited);

        var plans = await db.NewContext().ElServicePlans.OrderBy(a => a.PersonId).ToListAsync();
        Assert.Equal([(ali.Id, true, (int?)serviceman.Id), (reza.Id, false, null)], plans.Select(a => (a.PersonId, a.IsAdded, a.ServicemanId)));
    }

    [Fact]
    public async Task The_latest_visit_before_a_day_and_the_customers_whose_last_closed_visit_was_not_done()
    {
        using var db = new ElevatorDb();
        var ali = db.Person("علی");
        var reza = db.Person("رضا");
        var sara = db.Person("سارا");
        var serviceman = await db.Serviceman("حسن");
        await db.Visit(serviceman, new DateTime(2024, 4, 1), ElServiceStatuses.Closed, (ali, true), (reza, true));
        var aliLast = await db.Visit(serviceman, new DateTime(2024, 4, 20), ElServiceStatuses.Closed, (ali, false));
        await db.Visit(serviceman, new DateTime(2024, 5, 1), ElServiceStatuses.Closed, (ali, true), (sara, false));
        var rezaOpen = await db.Visit(serviceman, new DateTime(2024, 4, 25), ElServiceStatuses.Init, (reza, false));

        var latest = await db.Service.GetLatestServiceArticles([ali.Id, reza.Id, sara.Id], new DateTime(2024, 5, 1));

        // Strictly before the day: sara's only visit is on it, and reza's latest is the open one.
        Assert.Equal([(ali.Id, aliLast.Id), (reza.Id, rezaOpen.Id)], latest.OrderBy(a => a.CustomerId).Select(a => (a.CustomerId, a.ServiceId)));

        // Only closed visits count: ali's last one before the day was not done, reza's closed one was.
        Assert.Equal([ali.Id], (await db.Service.GetUndoneCustomers(new DateTime(2024, 5, 1))).Select(a => a.Id));
        Assert.Equal([sara.Id], (await db.Service.GetUndoneCustomers(new DateTime(2024, 5, 2))).Select(a => a.Id));
    }

    [Fact]
    public async Task The_service_list_filters_by_day_range_customer_serviceman_and_status()
    {
        using var db = new ElevatorDb();
        var ali = db.Person("علی");
        var reza = db.Person("رضا");
        var hasan = await db.Serviceman("حسن");
        var taha = await db.Serviceman("طاها");
        var first = await db.Visit(hasan, new DateTime(2024, 5, 1, 10, 0, 0), ElServiceStatuses.Closed, (ali, true));
        var second = await db.Visit(taha, new DateTime(2024, 5, 3), ElServiceStatuses.Init, (reza, false));
        var later = await db.Visit(hasan, new DateTime(2024, 5, 9), ElServiceStatuses.Closed, (reza, true));
        var from = new DateTime(2024, 5, 1);
        var until = new DateTime(2024, 5, 3);

        async Task<IEnumerable<int>> Find(ServiceFindRequest request) => (await db.Service.GetServiceList(request)).Select(a => a.Item.Id);

        var list = await db.Service.GetServiceList(new ServiceFindRequest { From = from, Until = until });
        Assert.Equal([(1, first.Id), (2, second.Id)], list.Select(a => (a.Row, a.Item.Id)));
        Assert.Equal("علی", list[0].Articles.Single().Item.Customer.FloatItem.Name);
        Assert.Equal([second.Id], await Find(new ServiceFindRequest { From = from, Until = until, CustomerId = reza.Id }));
        Assert.Equal([first.Id], await Find(new ServiceFindRequest { From = from, Until = until, ServicemanId = hasan.Id }));
        Assert.Equal([second.Id], await Find(new ServiceFindRequest { From = from, Until = until, ServiceStatus = ElServiceStatuses.Init }));
        // A missing Until leaves the range open, so a customer-only search finds all its visits.
        Assert.Equal([second.Id, later.Id], await Find(new ServiceFindRequest { CustomerId = reza.Id }));
    }

    [Fact]
    public async Task Submitting_a_visit_stores_done_marks_bills_used_parts_and_drops_the_replaced_sell_factor()
    {
        using var db = new ElevatorDb();
        var parts = db.Account("1401", "قطعات");
        foreach (var (type, code) in new[] { (SelectedAccountTypes.FloatAccount, "1301"), (SelectedAccountTypes.OfferAccount, "6301"), (SelectedAccountTypes.SaleAccount, "6201") })
            db.Context.Add(new AccSelectedAccounts { SelectedAccountType = type, Account = db.Account(code, code) });
        var ali = db.Person("علی");
        var reza = db.Person("رضا");
        var visit = await db.Visit(await db.Serviceman("حسن"), new DateTime(2024, 5, 1), ElServiceStatuses.Init, (ali, false), (reza, false));
        var aliArticle = visit.Articles.Single(a => a.CustomerId == ali.Id);
        aliArticle.ArticleProducts = [new ElServiceArticleProducts { Quantity = 2, Price = 50, Warehouse = new TrWarehouses { Name = "انبار" },
            Product = new TrProducts { Name = "تسمه", UId = 1, BaseUnit = new TrUnits { Name = "عدد" }, Cat = new TrCats { Name = "قطعات", RelatedAccountId = parts.Id } } }];
        var oldFactor = new TrSellFactors { UId = 7, CustomerId = reza.FloatItemId, UserId = db.User.Id, SaleMaliId = db.SaleMali.Id, Date = visit.Date };
        visit.Articles.Single(a => a.CustomerId == reza.Id).SellFactor = oldFactor;
        await db.Context.SaveChangesAsync();

        // As ElSubmitServiceViewModel submits it: ali done with his part billed, reza not done and unbilled.
        var service = await db.Service.GetService(visit.Id);
        var factors = service.Articles.ToDictionary(a => a.Id, a => a.SellFactorId);
        var accounts = (await db.Get<ISharedAccountService>().GetAllSelectedAccounts()).ToList();
        var cats = db.Get<ISharedTradeServices>().GetCats().ToList();
        foreach (var article in service.Articles)
        {
            var item = new ServiceItemDto { Customer = article.Customer, IsDone = article.CustomerId == ali.Id, NewDesc = "بازدید",
                Products = article.ArticleProducts.Select((a, i) => new ServiceItemProductDto(a, i + 1)).ToList() };
            article.IsDone = item.IsDone;
            article.Description = item.NewDesc;
            article.SellFactorId = null;
            article.SellFactor = item.Products.Any() ? db.Service.GenerateSellFactor(item, service.Date, accounts, cats) : null;
        }
        service.Status = ElServiceStatuses.Submitted;
        await db.Service.UpdateService(service, factors);

        using var read = db.NewContext();
        var stored = await read.ElServices.Include(a => a.Articles).ThenInclude(a => a.SellFactor).ThenInclude(a => a.Articles).SingleAsync();
        Assert.Equal(ElServiceStatuses.Submitted, stored.Status);
        var aliStored = stored.Articles.Single(a => a.CustomerId == ali.Id);
        Assert.Equal((true, "بازدید", 8, 2m, 50m), (aliStored.IsDone, aliStored.Description, aliStored.SellFactor.UId, aliStored.SellFactor.Articles.Single().Quantity, aliStored.SellFactor.Articles.Single().Price));
        Assert.Equal((false, (int?)null), stored.Articles.Where(a => a.CustomerId == reza.Id).Select(a => (a.IsDone, a.SellFactorId)).Single());
        Assert.True((await read.TrSellFactors.IgnoreQueryFilters().SingleAsync(a => a.Id == oldFactor.Id)).IsDeleted);
        Assert.Equal([stored.Id], (await db.Service.GetServiceList(new ServiceFindRequest { From = visit.Date, Until = visit.Date, ServiceStatus = ElServiceStatuses.Submitted })).Select(a => a.Item.Id));
    }
}
