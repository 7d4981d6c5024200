using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;
using static Velviria.Tests.Accountant.AccountantDb;

namespace Velviria.Tests.Accountant;

[Collection("ConstValues")]
public class CodingAndFloatTests
{
    [Fact]
    public async Task The_first_sub_account_takes_its_parents_lines_and_only_an_unused_account_is_removed()
    {
        using var db = new AccountantDb();
        await db.Doc(new DateTime(2024, 5, 1), Line(db.Cash, ArticleNature.Bed, 100), Line(db.SalesGoods, ArticleNature.Bes, 100));
        var repo = db.Repo;

        Assert.True(await repo.HasAccDocArticles(db.Cash));
        var box = new AccAccounts { Code = "110101", Desc = "صندوق مرکزی", Nature = AccountNatures.Tafsili, Parent = db.Cash };
        box.Id = repo.InsertAccount(box);
        await repo.UpdateDocArticlesAccountToChild(db.Cash, box);

        Assert.True(repo.IsCodingExists("110101"));
        Assert.True(await repo.IsDocExistsForCoding(box.Id));
        Assert.False(await repo.IsDocExistsForCoding(db.Cash.Id));
        var tree = await repo.GetAllAccounts(AccountNatures.Group);
        var cash = tree.Single(a => a.Code == "1").Children.Single().Children.Single(a => a.Code == "1101");
        Assert.Equal("110101", Assert.Single(cash.Children).Code);

        var spare = new AccAccounts { Code = "110102", Desc = "صندوق فرعی", Nature = AccountNatures.Tafsili, ParentId = db.Cash.Id };
        spare.Id = repo.InsertAccount(spare);
        await repo.RemoveCoding(spare);
        Assert.False(repo.IsCodingExists("110102"));
    }

    [Fact]
    public async Task Selected_codings_replace_the_given_types_clear_an_empty_one_and_keep_the_rest()
    {
        using var db = new AccountantDb();
        db.Context.AddRange(new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.Sell, AccountId = db.SalesGoods.Id },
            new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.ExGiftCoding, AccountId = db.Rent.Id });
        db.Context.SaveChanges();

        var response = db.Accounts.SetSelectedCodings([
            new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.ExCashCoding, Account = db.Cash },
            new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.ExGiftCoding }]);

        Assert.Equal(Velviria.Models.Dtos.Common.Response.ResponseStatus.Success, response.Status);
        var stored = (await db.Accounts.GetSelectedAccounts()).Payload.Select(a => (a.SelectedAccountType, a.AccountId)).ToHashSet();
        Assert.Equal(new HashSet<(SelectedAccountTypes, int)> { (SelectedAccountTypes.Sell, db.SalesGoods.Id), (SelectedAccountTypes.ExCashCoding, db.Cash.Id) }, stored);
        Assert.True(await db.Repo.IsSelectedExistsForCoding(db.Cash.Id));
    }

    [Fact]
    public async Task A_person_group_keeps_its_accounts_and_roles_and_a_person_used_in_a_document_is_known()
    {
        using var db = new AccountantDb();
        var role = new MainRoles { Name = "فروشنده" };
        db.Context.Add(role);
        db.Context.SaveChanges();
        var repo = db.Repo;

        var group = repo.InsertFloatGroup(new FloatGroups
        {
            Name = "تامین کنندگان", FloatType = FloatTypes.Person, AvailableForAllRoles = false,
            GroupAccounts = [new FloatGroupAccounts { AccountId = db.Customers.Id }], FloatGroupRoles = [new FloatGroupRoles { Role = role }]
        });
        Assert.Equal(("1102", "فروشنده"), (Assert.Single(group.GroupAccounts).Account.Code, Assert.Single(group.FloatGroupRoles).Role.Name));
        group.GroupAccounts = [new FloatGroupAccounts { AccountId = db.Cash.Id }];
        repo.EditFloatGroup(group);
        var stored = (await repo.GetFloatGroupsAsync(FloatTypes.Person)).Single(a => a.Name == "تامین کنندگان");
        Assert.Equal("1101", Assert.Single(stored.GroupAccounts).Account.Code);

        await db.Doc(new DateTime(2024, 5, 1), Line(db.Customers, ArticleNature.Bed, 100, db.Ali, db.Customer), Line(db.SalesGoods, ArticleNature.Bes, 100));
        Assert.True(await repo.IsFloatItemUsedInDocs(db.Ali.Id));
        Assert.True(await repo.IsFloatGroupUsedInDocs(db.Customer.Id));
        Assert.False(await repo.IsFloatItemUsedInDocs(db.Reza.Id));
        Assert.Equal(["علی"], (await repo.GetFloatGroups(FloatTypes.Person, db.Customers.Id, "عل", CancellationToken.None)).Select(a => a.FloatItem.Name));

        Assert.Equal("مشتریان", Assert.Single((await repo.GetPersonList()).Single(a => a.Name == "علی").Groups).Name);
        repo.RemovePerson(await repo.GetPerson(db.Reza.Id));
        Assert.DoesNotContain(await repo.GetPersonList(), a => a.Name == "رضا");
    }

    [Fact]
    public async Task Cost_centers_and_projects_are_numbered_regrouped_and_removed()
    {
        using var db = new AccountantDb();
        var repo = db.Repo;
        var office = repo.InsertFloatGroup(new FloatGroups { Name = "دفتر", FloatType = FloatTypes.CostCenter, GroupAccounts = [new FloatGroupAccounts { AccountId = db.Rent.Id }] });
        var branch = repo.InsertFloatGroup(new FloatGroups { Name = "شعبه", FloatType = FloatTypes.CostCenter, GroupAccounts = [new FloatGroupAccounts { AccountId = db.Rent.Id }] });

        Assert.Null(repo.GetLatestCostCenterUId());
        var center = repo.InsertCostCenter(new FloatCostCenters { UId = 1, FloatItem = new FloatItems { Name = "اداری", ItemGroups = [new FloatItemGroups { FloatGroupId = office.Id }] } });
        Assert.Equal(1, repo.GetLatestCostCenterUId());
        center.FloatItem.Name = "اداری مرکزی";
        center.FloatItem.ItemGroups = [new FloatItemGroups { FloatGroupId = branch.Id }];
        repo.EditCostCenter(center);
        var stored = Assert.Single(await repo.GetCostCenters());
        Assert.Equal(("اداری مرکزی", branch.Id), (stored.FloatItem.Name, Assert.Single(stored.FloatItem.ItemGroups).FloatGroupId));
        Assert.Equal("اداری مرکزی", Assert.Single(await repo.GetFloatItemGroups(db.Rent.Id, FloatTypes.CostCenter)).FloatItem.Name);

        var project = repo.InsertProject(new FloatProjects { UId = 1, FloatItem = new FloatItems { Name = "ساختمان", ItemGroups = [new FloatItemGroups { FloatGroupId = office.Id }] } });
        Assert.Equal(FloatTypes.Project, Assert.Single(await repo.GetProjects()).FloatItem.FloatType);
        repo.RemoveFloatProject(project);
        Assert.Empty(await repo.GetProjects());
        Assert.Equal(1, repo.GetLatestProjectUId());
    }
}
