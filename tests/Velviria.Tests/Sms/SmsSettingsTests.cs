using Microsoft.Extensions.DependencyInjection;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Sms.Data.Repository;
using Velviria.Modules.Sms.Data.Repository.Contracts;
using Xunit;

namespace Velviria.Tests.Sms;

public class SmsSettingsTests
{
    [Fact]
    public async Task Saving_the_settings_replaces_the_previous_ones()
    {
        using var db = new TestDb(s => s.AddScoped<ISmsRepository, SmsRepository>());
        var repo = db.Get<ISmsRepository>();
        await repo.RemovePreSettings();
        await repo.InsertSmsSettings([new SmsSettings { Pattern = PatternTypes.MizanOrderFinished, IsActive = true, SampleText = "old" }]);

        await repo.RemovePreSettings();
        var saved = await repo.InsertSmsSettings([new SmsSettings { Pattern = PatternTypes.MizanOrderFinished, SampleText = "new" }]);

        Assert.True(saved[0].Id > 0);
        var stored = db.NewContext().SmsSettings.ToList();
        Assert.Equal("new", Assert.Single(stored).SampleText);
        Assert.False(stored[0].IsActive);
    }
}
