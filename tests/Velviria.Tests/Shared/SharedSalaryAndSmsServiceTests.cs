using Velviria.Libs.Data.Shared.Clients;
using Velviria.Libs.Data.Shared.Services.Salary.Contracts;
using Velviria.Libs.Data.Shared.Services.Sms.Contracts;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Dtos.Inputs;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;

namespace Velviria.Tests.Shared;

[Collection("ConstValues")]
public class SharedSalaryAndSmsServiceTests
{
    [Fact]
    public async Task A_job_role_added_from_the_accounting_screen_is_listed()
    {
        using var db = new SharedDb();
        var service = db.Get<ISharedSalaryService>();

        await service.InsertRole(new SalRoles { Name = "حسابدار" });

        Assert.Equal(["حسابدار"], (await service.GetRoles()).Select(a => a.Name));
    }

    [Fact]
    public async Task Only_a_pattern_switched_on_in_the_sms_settings_is_active()
    {
        using var db = new SharedDb();
        db.Save(new SmsSettings { Pattern = PatternTypes.SellFinalize, IsActive = true });
        db.Save(new SmsSettings { Pattern = PatternTypes.FloatReview, IsActive = false });
        var service = db.Get<ISharedSmsService>();

        Assert.True(await service.HasActivePatter(PatternTypes.SellFinalize));
        Assert.False(await service.HasActivePatter(PatternTypes.FloatReview));
    }

    [Fact]
    public async Task An_sms_without_a_recipient_or_with_a_pattern_switched_off_or_a_feature_without_a_company_is_refused()
    {
        using var db = new SharedDb();
        db.Save(new SmsSettings { Pattern = PatternTypes.SellFinalize, IsActive = true });
        var service = db.Get<ISharedSmsService>();

        var noRecipient = await service.SendSms(new PayamakInput("شرکت", PatternTypes.SellFinalize, [], "", db.Ali.Id));
        var switchedOff = await service.SendSms(new PayamakInput("شرکت", PatternTypes.FloatReview, [], "09120000000", db.Ali.Id));
        var noCompany = await service.HasCompanyFeature(" ", FeatureTypes.Payment);

        Assert.Equal(("شماره گیرنده پیامک مشخص نشده است", "الگوی این پیامک در تنظیمات فعال نیست", "نام شرکت مشخص نشده است"),
            (noRecipient.Message, switchedOff.Message, noCompany.Message));
        Assert.All(new ResponseStatus[] { noRecipient.Status, switchedOff.Status, noCompany.Status }, a => Assert.Equal(ResponseStatus.Error, a));
        Assert.False(noCompany.Payload);
    }

    [Fact]
    public async Task An_sms_of_an_active_pattern_is_sent_by_the_sms_server_and_the_licence_check_there_refuses()
    {
        using var db = new SharedDb();
        db.Save(new SmsSettings { Pattern = PatternTypes.SellFinalize, IsActive = true });
        // As the SmsServerUrl setting points the client at the outside servers' stand-in.
        db.Get<SmsClient>().EndPoint = new Uri(OutsideServersRun.Url + "graphql/");
        var service = db.Get<ISharedSmsService>();

        var sent = await service.SendSms(new PayamakInput("شرکت", PatternTypes.SellFinalize, [new(1, "علی"), new(3, "1,200")], "09120000000", db.Ali.Id));
        var feature = await service.HasCompanyFeature("شرکت", FeatureTypes.Payment);

        Assert.Equal((ResponseStatus.Success, "پیامک به 09120000000 فرستاده شد"), (sent.Status, sent.Payload.Message));
        Assert.False(feature.Payload);
    }
}
