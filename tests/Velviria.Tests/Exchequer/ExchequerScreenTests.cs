using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Xunit;

namespace Velviria.Tests.Exchequer;

// The treasury screens' service calls that ExchequerServiceTests does not make: editing and removing
// a receipt or a payment, the cheques a payment prints, cashing a paid cheque, and the
// opening-period cheques.
[Collection("ConstValues")]
public class ExchequerScreenTests
{
    private static decimal Debits(ExchequerDb db, DocReferenceTypes type, int id) =>
        db.Accounts.GetDocFromReference(type, id).Children.Where(a => a.Type == ArticleNature.Debtor).Sum(a => a.Amount);

    [Fact]
    public async Task Editing_a_receipt_swaps_its_cheque_and_rebooks_the_voucher_and_removing_it_undoes_all()
    {
        using var db = new ExchequerDb();
        var receive = await db.Receive(1, db.CashArticle(500, db.Ali), db.ChequeArticle(700, db.Ali, "111"));
        // As ReceiveViewModel submits an edit: the list's receipt with its lines replaced.
        var pre = Assert.Single(await db.Service.GetReceives(new ExFindRequest()));
        var old = pre.Receive.ReceiveArticles.Single(a => a.Cheque != null);
        var added = db.ChequeArticle(900, db.Reza, "222");
        pre.Receive.ReceiveArticles = [pre.Receive.ReceiveArticles.Single(a => a.Cheque == null), added];

        await db.Service.UpdateReceive(pre, [old.Cheque], [added.Cheque]);

        var cheque = Assert.Single(await db.Fresh().GetCheques((ExFindRequest)null));
        Assert.Equal(("222", ChequeStatuses.Addition, "رضا"), (cheque.Cheque.Number, cheque.ChequeStatus, cheque.Person.Name));
        Assert.Equal(1400, Debits(db, DocReferenceTypes.Receive, receive.Id));

        await db.Service.RemoveReceive(pre.Receive);

        Assert.Empty(await db.Fresh().GetReceives(new ExFindRequest()));
        Assert.Empty(db.FreshContext().ExCheques);
        Assert.Null(db.Accounts.GetDocFromReference(DocReferenceTypes.Receive, receive.Id));
    }

    [Fact]
    public async Task A_paid_cheque_prints_from_its_payment_is_cashed_and_uncashed_and_the_edited_payment_is_removed()
    {
        using var db = new ExchequerDb();
        var bank = await db.Service.InsertBank(new ExBanks
        {
            UId = 1, Name = "ملت", BankAccountId = db.Cash.Id, PayableAccountId = db.ChequesPayable.Id, UponReceptAccountId = db.ChequesInHand.Id
        });
        var payment = await db.Service.InsertPayment(new ExPayments
        {
            UId = 1, Date = new DateTime(2024, 5, 10), SaleMaliId = ConstValues.SaleMali.Id, UserId = ConstValues.User.Id,
            PaymentArticles =
            [
                new ExPaymentArticles { PaymentType = PaymentTypes.Cash, Price = 200, FromAccount = db.Cash, ToAccount = db.Suppliers, FloatGroup = db.Group, Person = db.Reza },
                new ExPaymentArticles
                {
                    PaymentType = PaymentTypes.Cheque, Price = 300, FromAccount = db.ChequesPayable, ToAccount = db.Suppliers, FloatGroup = db.Group, Person = db.Reza,
                    Cheque = new ExCheques { PaymentUId = 1, Number = "900", Price = 300, ReceiptDate = new DateTime(2024, 7, 1), BankId = bank.Id }
                }
            ]
        });
        // CheckPrintDView lists the payment's cheques.
        Assert.Equal("900", Assert.Single(await db.Service.GetCheques(payment.Id)).Cheque.Number);

        // PaidChequesVosulDViewModel cashes it against the bank's account; PaidChequesViewModel lists
        // it as cashed, and reverting takes the cashing back.
        var paid = (await db.Service.GetCheques()).Single(a => a.Cheque.IsOurs);
        var cashed = await db.Service.AddChequeStatus(new ExChequeStatuses
        {
            AccountId = paid.Cheque.Bank.BankAccountId, ChequeId = paid.Cheque.Id, Date = new DateTime(2024, 7, 1), ChequeStatus = ChequeStatuses.Vasool,
            Row = 2, UserId = ConstValues.User.Id, Cheque = paid.Cheque
        }, paid.Cheque.ChequeStatuses.First().AccountId, paid.Cheque.Bank.BankAccountId, default, default, false);
        Assert.Equal(ChequeStatuses.Vasool, (await db.Fresh().GetCheques((ExFindRequest)null)).Single().ChequeStatus);
        var doc = db.Accounts.GetDocFromReference(DocReferenceTypes.ChequeStatus, cashed.Id);
        Assert.Equal(300, doc.Children.Single(a => a.Type == ArticleNature.Debtor).Amount);
        await db.Service.RemoveLatestChequeStatus(cashed);
        Assert.Equal(ChequeStatuses.Enteghal, (await db.Fresh().GetCheques((ExFindRequest)null)).Single().ChequeStatus);

        // PaymentViewModel's edit, then the list's removal.
        var pre = Assert.Single(await db.Service.GetPayments(new ExFindRequest()));
        pre.Payment.PaymentArticles.Single(a => a.PaymentType == PaymentTypes.Cash).Price = 400;
        await db.Service.UpdatePayment(pre);
        Assert.Equal(700, Debits(db, DocReferenceTypes.Payment, payment.Id));

        await db.Service.RemovePayment(pre.Payment);

        Assert.Empty(await db.Fresh().GetPayments(new ExFindRequest()));
        Assert.Empty(db.FreshContext().ExCheques);
        Assert.Null(db.Accounts.GetDocFromReference(DocReferenceTypes.Payment, payment.Id));
    }

    [Fact]
    public async Task An_opening_cheque_is_booked_at_the_start_of_the_year_when_edited_and_leaves_nothing_when_removed()
    {
        using var db = new ExchequerDb();
        await db.Service.InsertCheuqe(new ExCheques { UId = 1, Number = "700", Price = 100, BankName = "ملت", ReceiptDate = new DateTime(2024, 9, 1) },
            db.ChequesInHand.Id, db.Cash.Id);
        // FPChequesViewModel keeps the cheques without a person.
        var opening = Assert.Single(await db.Service.GetCheques((ExFindRequest)null), a => !a.Cheque.PersonId.HasValue);

        opening.Cheque.Price = 150;
        var edited = await db.Service.UpdateCheque(opening.Cheque, db.ChequesInHand.Id, db.Cash.Id, true);

        var status = Assert.Single(await db.Fresh().GetSimpleChequeStatuses(edited.Id));
        var doc = db.Accounts.GetDocFromReference(DocReferenceTypes.ChequeStatus, status.Id);
        Assert.Equal(ConstValues.SaleMali.From, doc.DocDate);
        Assert.Equal(150, doc.Children.Single(a => a.Type == ArticleNature.Debtor).Amount);

        await db.Service.RemoveCheque(edited);

        Assert.Empty(db.FreshContext().ExCheques);
        Assert.Null(db.Accounts.GetDocFromReference(DocReferenceTypes.ChequeStatus, status.Id));
    }
}
