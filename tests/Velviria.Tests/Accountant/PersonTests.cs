using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;

namespace Velviria.Tests.Accountant;

[Collection("ConstValues")]
public class PersonTests
{
    [Fact]
    public async Task A_person_takes_the_next_number_in_all_its_groups_and_an_edit_keeps_the_number_and_replaces_the_groups()
    {
        using var db = new AccountantDb();
        var repo = db.Repo;
        var suppliers = repo.InsertFloatGroup(new FloatGroups { Name = "تامین کنندگان", FloatType = FloatTypes.Person });
        var tehran = new MainProviences { Name = "تهران", Cities = [new MainCities { Name = "تهران" }] };
        db.Context.Add(tehran);
        db.Context.SaveChanges();

        Assert.Equal(2, repo.GetLatestPersonUId());
        var person = await repo.InsertPerson(new FloatPersons
        {
            Mobile = "09120000003", ProvienceId = tehran.Id,
            FloatItem = new FloatItems { Name = "حسن", ItemGroups = [new() { FloatGroupId = db.Customer.Id }, new() { FloatGroupId = suppliers.Id }] }
        });
        Assert.Equal((3, FloatTypes.Person, "تهران"), (person.UId, person.FloatItem.FloatType, person.Provience.Name));
        Assert.Equal(["تامین کنندگان", "مشتریان"], (await repo.GetPersonList()).Single(a => a.Name == "حسن").Groups.Select(a => a.Name).Order());

        var edited = await repo.EditPerson(new FloatPersons
        {
            Id = person.Id, UId = 99, PersonType = PersonTypes.Legal, EcoCode = "4111",
            FloatItem = new FloatItems { Name = "شرکت حسن", ItemGroups = [new() { FloatGroupId = suppliers.Id }] }
        });
        Assert.Equal((3, PersonTypes.Legal, "4111", "شرکت حسن"), (edited.UId, edited.PersonType, edited.EcoCode, edited.FloatItem.Name));
        Assert.Equal(suppliers.Id, Assert.Single(db.NewContext().FloatItemGroups.Where(a => a.FloatItemId == person.FloatItemId)).FloatGroupId);
    }
}
