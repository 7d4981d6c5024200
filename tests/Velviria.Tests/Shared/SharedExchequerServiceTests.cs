using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Exchequer.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;

namespace Velviria.Tests.Shared;

[Collection("ConstValues")]
public class SharedExchequerServiceTests
{
    [Fact]
    public async Task A_receipt_posts_a_confirmed_voucher_and_a_status_for_its_cheque_only()
    {
        using var db = new SharedDb();
        var cash = db.Account("1101", "صندوق");
        var chequesInHand = db.Account("1102", "اسناد دریافتنی");
        var customers = db.Account("1301", "حساب های دریافتنی");
        var service = db.Get<ISharedExchequerService>();

        var receive = await service.InsertReceive(new ExReceives
        {
            UId = await service.GetLatestReceiveUId(), Date = new DateTime(2024, 5, 1), Desc = "دریافت", SaleMaliId = db.SaleMali.Id, UserId = db.User.Id,
            ReceiveArticles =
            [
                new() { ReceiveType = ReceiveTypes.Cash, Price = 500, FromAccount = cash, ToAccount = customers, FloatGroup = db.Group, Person = db.Ali },
                new() { ReceiveType = ReceiveTypes.Cheque, Price = 700, FromAccount = chequesInHand, ToAccount = customers, FloatGroup = db.Group, Person = db.Ali,
                        Cheque = new ExCheques { Number = "111", Price = 700, BankName = "ملت", ReceiptDate = new DateTime(2024, 6, 1) } }
            ]
        });

        var c = db.NewContext();
        var doc = c.AccDocs.Include(a => a.Children).ThenInclude(a => a.FloatDocArticles).Single(a => a.DocReferences.Any(x => x.ReceiveId == receive.Id));
        Assert.Equal((1, DocStatus.Confirmed, true), (doc.UId, doc.Status, doc.IsAuto));
        Assert.Equal([(cash.Id, ArticleNature.Bedehkar, 500m), (customers.Id, ArticleNature.Bestankar, 500m),
                      (chequesInHand.Id, ArticleNature.Bedehkar, 700m), (customers.Id, ArticleNature.Bestankar, 700m)],
            doc.Children.OrderBy(a => a.Id).Select(a => (a.AccountId, a.Type, a.Amount)));
        Assert.All(doc.Children.Where(a => a.Type == ArticleNature.Bestankar), a => Assert.Equal(db.Ali.Id, a.FloatDocArticles.Single().FloatItemId));
        var status = Assert.Single(c.ExChequeStatuses);
        Assert.Equal((ChequeStatuses.ChequeGarantee, chequesInHand.Id, db.Ali.Id), (status.ChequeStatus, status.AccountId, status.PersonId));
        Assert.Equal(2, await service.GetLatestReceiveUId());
    }
}
