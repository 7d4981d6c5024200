using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;

namespace Velviria.Tests.Accountant;

[Collection("ConstValues")]
public class TankhahTests
{
    [Fact]
    public async Task A_fund_and_its_payment_method_are_stored_and_a_cost_is_booked_as_a_document()
    {
        using var db = new AccountantDb();
        var service = db.Accounts;

        Assert.Equal(1, await service.GetLatestTankhahUId());
        var fund = await service.InsertTankhah(new AccTankhah { Account = db.Cash, AccountId = db.Cash.Id, Desc = "تنخواه دفتر", UId = 1 });
        Assert.Equal("صندوق", Assert.Single(await service.GetTankhahItems()).Account.Desc);
        Assert.Equal(2, await service.GetLatestTankhahUId());

        await service.InsertTankhahPaymentMethod(new AccTankhahPaymentMethods
        {
            Name = "پرداخت به علی", Account = db.Customers, AccountId = db.Customers.Id,
            Floats = [new AccTankhahPaymentMethodFloats { FloatItemId = db.Ali.Id, FloatGroupId = db.Customer.Id }]
        });
        var method = Assert.Single(await service.GetTankhahPaymentMethods());
        Assert.Equal((1, "علی"), (method.Row, Assert.Single(method.PaymentMethod.Floats).FloatItem.Name));

        db.Docs.AddDoc(new AccDocs
        {
            UId = db.Docs.GetLatestDocUId() + 1, Cat = DocCats.Mixed, DocDate = new DateTime(2024, 5, 1), SaleMaliId = db.SaleMali.Id,
            UserId = ConstValues.User.Id, Subject = "تنخواه", Desc = "هزینه",
            Children = [new AccDocArticles { Row = 1, AccountId = fund.AccountId, Amount = 50, Type = ArticleNature.Bes },
                new AccDocArticles { Row = 2, AccountId = method.PaymentMethod.AccountId, Amount = 50, Type = ArticleNature.Bed,
                    FloatDocArticles = [new FloatDocArticles { FloatItemId = db.Ali.Id, FloatGroupId = db.Customer.Id }] }]
        });
        Assert.Equal(1, db.Docs.GetLatestDocUId());

        await service.RemovePaymentMethod(method.PaymentMethod);
        Assert.Empty(await service.GetTankhahPaymentMethods());
    }
}
