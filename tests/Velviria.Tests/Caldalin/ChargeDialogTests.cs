using System.ServiceModel;
using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Caldalin.Models.Repository;
using Velviria.Projects.Caldalin.Models.Repository.Contracts;
using Velviria.Projects.Caldalin.Models.Service;
using Velviria.Projects.Caldalin.Models.Service.Contracts;
using Xunit;

namespace Velviria.Tests.Caldalin;

public class ChargeDialogTests
{
    [Fact]
    public async Task The_charge_dialog_offers_person_groups_and_as_debit_accounts_only_those_linked_to_the_chosen_group()
    {
        // Registered as the launcher (shared services) and ICaldalinModule (the Caldalin ones) do.
        using var db = new TestDb(s =>
        {
            TestDb.AddShared(s);
            s.AddScoped<ICaldalinRepository, CaldalinRepository>();
            s.AddScoped<ICaldalinService, CaldalinService>();
        });
        var residents = new AccAccounts { Code = "1301", Desc = "ساکنین" };
        var income = new AccAccounts { Code = "6101", Desc = "درآمد شارژ" };
        var block = new FloatGroups { Name = "بلوک A", FloatType = FloatTypes.Person, GroupAccounts = [new() { Account = residents }] };
        db.Context.AddRange(residents, income, block, new FloatGroups { Name = "پروژه", FloatType = FloatTypes.Project });
        db.Context.SaveChanges();

        // As CaldalinChargeDViewModel loads them and filters the debit accounts on choosing the group.
        var group = Assert.Single(db.Get<ISharedFloatService>().GetFloatGroupsWithAccounts());
        var accounts = (await db.Get<ISharedAccountService>().GetRawAccountsWithParent(true)).Result;
        var debit = accounts.Where(x => group.GroupAccounts.Select(a => a.AccountId).Contains(x.Account.Id));

        Assert.Equal("بلوک A", group.Name);
        Assert.Equal(["1301", "6101"], accounts.Select(a => a.Account.Code).Order());
        Assert.Equal(["1301"], debit.Select(a => a.Account.Code));
    }

    [Fact]
    public async Task A_residents_charge_sms_goes_to_the_providers_send_service_which_answers_with_a_message_id()
    {
        // As CaldalinChargeDViewModel.SendSms sends it, to the address of the MeliPayamakUrl setting.
        var client = new MeliPayamak.SendSoapClient(MeliPayamak.SendSoapClient.EndpointConfiguration.SendSoap);
        client.Endpoint.Address = new EndpointAddress(OutsideServersRun.Url + "post/Send.asmx");

        var response = await client.SendByBaseNumberAsync(new MeliPayamak.SendByBaseNumberRequest
        {
            bodyId = 168277, username = "SMS_USERNAME", password = "SMS_PASSWORD", to = "09120000000", text = ["علی", "1,020,000"]
        });

        Assert.True(int.Parse(response.SendByBaseNumberResult) > 0);
    }
}
