using Microsoft.EntityFrameworkCore;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;

namespace Velviria.Tests.Salary;

public class SalaryServiceTests
{
    private static readonly DateTime June1 = new(2024, 6, 1), June30 = new(2024, 6, 30);

    [Fact]
    public async Task A_months_pay_slips_are_made_for_the_contracts_running_in_it_then_edited_and_finalised()
    {
        using var s = new SalaryDb();
        var ali = s.Personel("علی");
        var reza = s.Personel("رضا");
        var aliContract = s.Contract(ali, "C1", new DateTime(2024, 5, 10), new DateTime(2024, 12, 31));
        s.Contract(ali, "C0", new DateTime(2024, 1, 1), new DateTime(2024, 5, 31));
        s.Contract(reza, "C2", June30, new DateTime(2024, 7, 15));
        await s.Service.InsertOrUpdatePaySlip(new SalPaySlips
        {
            ContractId = aliContract.Id, Month = 3, FromDate = new DateTime(2024, 5, 1), UntilDate = new DateTime(2024, 5, 31), WorkingDays = 22,
            Status = PaySlipStatuses.Confirmed, SalDef = new SalDefs { BaseMonthlySalary = 30_000_000, DailyPerf = 8 }
        });

        var slip = await s.Service.InsertOrUpdatePaySlip(new SalPaySlips
        {
            ContractId = aliContract.Id, Month = 4, FromDate = June1, UntilDate = June30, WorkingDays = 30, TaxPercent = 10, TaxTotal = 3_000_000,
            Status = PaySlipStatuses.Confirmed, SalDef = new SalDefs { BaseMonthlySalary = 30_000_000, DailyPerf = 8, Housing = 900_000 }
        });
        slip.WorkingDays = 20;
        Assert.Same(slip, await s.Service.InsertOrUpdatePaySlip(slip));
        await s.Service.FinilizePaySlips([slip]);

        var month = await s.Fresh().GetContracts(June1, June30);
        Assert.Equal(["C1", "C2"], month.Select(a => a.Contract.Code).Order());
        var aliMonth = month.Single(a => a.Contract.Code == "C1").Contract;
        Assert.Equal("علی", aliMonth.Personel.FloatPerson.FloatItem.Name);
        var stored = Assert.Single(aliMonth.PaySlips);
        Assert.Equal((20, PaySlipStatuses.C, 900_000m), (stored.WorkingDays, stored.Status, stored.SalDef.Housing));
        Assert.Empty(month.Single(a => a.Contract.Code == "C2").Contract.PaySlips);
        Assert.Null((await s.Service.GetContract(June1, June30, reza.Id + 1)).Contract);
    }

    [Fact]
    public async Task A_persons_contracts_are_listed_in_date_order_and_an_edit_is_stored()
    {
        using var s = new SalaryDb();
        var ali = s.Personel("علی");
        s.Contract(ali, "C2", new DateTime(2024, 7, 1), new DateTime(2024, 12, 31));
        s.Contract(ali, "C1", new DateTime(2024, 1, 1), new DateTime(2024, 6, 30));

        var contracts = (await s.Service.GetPersonelContracts(ali.Id)).ToList();
        Assert.Equal(["C1", "C2"], contracts.Select(a => a.Contract.Code));
        Assert.Equal(30_000_000, contracts[0].Contract.Ruling.SalDef.BaseMonthlySalary);

        var edited = contracts[1].Contract;
        edited.UntilDate = new DateTime(2025, 3, 20);
        edited.SalDef.BaseMonthlySalary = 35_000_000;
        await s.Service.UpdateContract(edited);

        var stored = s.Db.NewContext().Set<SalContracts>().Include(a => a.SalDef).Single(a => a.Code == "C2");
        Assert.Equal((new DateTime(2025, 3, 20), 35_000_000m), (stored.UntilDate, stored.SalDef.BaseMonthlySalary));
    }

    [Fact]
    public async Task Editing_a_person_with_a_contract_updates_the_payroll_record_the_contract_points_at()
    {
        using var s = new SalaryDb();
        var old = s.Personel("علی");
        s.Contract(old, "C1", June1, June30);

        var person = (await s.Service.GetPersonels()).Single();
        person.FloatItem.Name = "علی رضایی";
        person.Personels.Clear();
        // As EditPersonelDViewModel sends it: a new record carrying both the keys and the rows.
        person.Personels.Add(new SalPersonels
        {
            SalRoleId = s.Role.Id, SalRole = s.Role, WorkPlaceId = s.Place.Id, WorkPlace = s.Place, WorkshopId = s.Shop.Id, Workshop = s.Shop,
            FatherName = "حسن", ChildsCount = 2
        });
        await s.Service.UpdatePerson(person);

        var stored = s.Db.NewContext().FloatPersons.Include(a => a.FloatItem).Include(a => a.Personels).Single();
        Assert.Equal("علی رضایی", stored.FloatItem.Name);
        var personel = Assert.Single(stored.Personels);
        Assert.Equal(old.Id, personel.Id);
        Assert.Equal(("حسن", 2), (personel.FatherName, personel.ChildsCount));
    }

    [Fact]
    public async Task Rulings_and_shifts_take_the_next_number_and_workshops_and_tax_brackets_are_numbered_from_one()
    {
        using var s = new SalaryDb();
        Assert.Equal(2, await s.Service.GetLatestRulingUId());
        Assert.Equal(2, s.Service.GetLatestShiftUId());
        await s.Service.InsertShift(new SalShift { UId = 2, Name = "عصر" });
        Assert.Equal(3, s.Service.GetLatestShiftUId());

        var shop = await s.Service.InsertWorkshop(new SalWorkshops { Name = "کارگاه ۲" });
        shop.AgreementRow = "12";
        await s.Service.UpdateWorkshop(shop);
        Assert.Equal([(1, "کارگاه ۱", null), (2, "کارگاه ۲", "12")],
            (await s.Service.GetWorkshops()).Select(a => (a.Row, a.Workshop.Name, a.Workshop.AgreementRow)));

        s.Db.Context.Add(new SalTaxRules { FromSalary = 0, ToSalary = 10, TaxPercent = 50, IsActive = false });
        await s.Service.InsertTaxRule(new SalTaxRules { FromSalary = 100_000_000, ToSalary = 200_000_000, TaxPercent = 15 });
        var low = await s.Service.InsertTaxRule(new SalTaxRules { FromSalary = 0, ToSalary = 100_000_000, TaxPercent = 10 });
        low.TaxPercent = 5;
        await s.Service.UpdateTaxRule(low);
        Assert.Equal([(1, 0, 5m), (2, 100_000_000, 15m)],
            (await s.Service.GetTaxRules()).Select(a => (a.Row, a.TaxRule.FromSalary, a.TaxRule.TaxPercent)));
    }
}
