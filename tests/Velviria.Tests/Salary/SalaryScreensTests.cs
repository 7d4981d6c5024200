using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;

namespace Velviria.Tests.Salary;

/// <summary>The calls the salary screens make, over the services as the module registers them.</summary>
public class SalaryScreensTests
{
    [Fact]
    public async Task A_ruling_and_a_shift_added_in_their_dialogs_are_listed_in_number_order_as_entered()
    {
        using var s = new SalaryDb();

        await s.Service.InsertRuling(new SalRulings
        {
            UId = await s.Service.GetLatestRulingUId(), Name = "حکم ۱۴۰۴",
            SalDef = new SalDefs { BaseMonthlySalary = 40_000_000, DailyPerf = 8, Housing = 900_000, PaymentMethod = PaymentMethods.Daily, PaySlipType = SalPaySlipTypes.Daily, RuznameSubmitDate = new DateTime(2025, 3, 21) }
        });
        await s.Service.InsertShift(new SalShift
        {
            UId = s.Service.GetLatestShiftUId(), Name = "عصر", WorkingDays = WorkingDays.Monday | WorkingDays.Tuesday, FromTime = new TimeSpan(14, 0, 0), UntilTime = new TimeSpan(22, 0, 0),
            PartTimeDays = WorkingDays.Thursday, PartFromTime = new TimeSpan(14, 0, 0), PartUntilTime = new TimeSpan(18, 0, 0)
        });

        var fresh = s.Fresh();
        Assert.Equal([(1, "حکم ۱۴۰۳", 30_000_000m), (2, "حکم ۱۴۰۴", 40_000_000m)], (await fresh.GetRulings()).Select(a => (a.UId, a.Name, a.SalDef.BaseMonthlySalary)));
        var def = (await fresh.GetRulings()).Last().SalDef;
        Assert.Equal((900_000m, PaymentMethods.Daily, SalPaySlipTypes.Daily), (def.Housing, def.PaymentMethod, def.PaySlipType));
        var shift = (await fresh.GetShifts()).Select(a => a.Shift).ToList();
        Assert.Equal(["صبح", "عصر"], shift.Select(a => a.Name));
        Assert.Equal((WorkingDays.Monday | WorkingDays.Tuesday, WorkingDays.Thursday, new TimeSpan(22, 0, 0)), (shift[1].WorkingDays, shift[1].PartTimeDays, shift[1].UntilTime));
    }

    [Fact]
    public async Task Attendance_recorded_for_a_personnel_is_listed_for_that_personnel_only_in_entry_order()
    {
        using var s = new SalaryDb();
        s.Personel("علی");
        var reza = s.Personel("رضا");
        var ali = (await s.Service.GetPersonels()).Single(a => a.FloatItem.Name == "علی").Personels.First();
        var shift = (await s.Service.GetShifts()).Single().Shift;
        SalPersonelTeraffics Row(int personelId, DateTime entry, int entryHour, DateTime exit, int exitHour) => new()
        {
            PersonelId = personelId, ShiftId = shift.Id, EntryDate = entry, EntryTime = new TimeSpan(entryHour, 0, 0), ExitDate = exit, ExitTime = new TimeSpan(exitHour, 0, 0)
        };
        // A night's exit after midnight carries the next day's date.
        await s.Service.InsertPersonelTeraffic(Row(ali.Id, new DateTime(2024, 6, 2), 22, new DateTime(2024, 6, 3), 6));
        await s.Service.InsertPersonelTeraffic(Row(ali.Id, new DateTime(2024, 6, 1), 8, new DateTime(2024, 6, 1), 16));
        await s.Service.InsertPersonelTeraffic(Row(reza.Id, new DateTime(2024, 6, 1), 7, new DateTime(2024, 6, 1), 15));

        var rows = (await s.Fresh().GetPersonelTeraffics(ali.Id)).ToList();
        Assert.Equal([(1, 8, 1, 16), (2, 22, 3, 6)], rows.Select(a => (a.EntryDate.Day, a.EntryTime.Hours, a.ExitDate.Day, a.ExitTime.Hours)));
        Assert.All(rows, a => Assert.Equal("صبح", a.Shift.Name));
    }
}
