using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Xunit;

namespace Velviria.Tests.Exchequer;

// ConstValues (user, fiscal year) is static, so these tests run one at a time.
[Collection("ConstValues")]
public class ExchequerServiceTests
{
    [Fact]
    public async Task A_receipt_with_a_cheque_books_its_voucher_and_shows_the_cheque_with_its_status()
    {
        using var db = new ExchequerDb();
        Assert.Equal(new[] { 1, 1 }, new[] { await db.Service.GetLatestReceiveUId(), await db.Service.GetLatestChequeUId() });
        var receive = await db.Receive(4, db.CashArticle(500, db.Ali), db.ChequeArticle(700, db.Ali, "111"));
        Assert.Equal(new[] { 5, 2 }, new[] { await db.Service.GetLatestReceiveUId(), await db.Service.GetLatestChequeUId() });

        var service = db.Fresh();
        var cheque = Assert.Single(await service.GetCheques((ExFindRequest)null));
        Assert.Equal("111", cheque.Cheque.Number);
        Assert.Equal(ChequeStatuses.Addition, cheque.ChequeStatus);
        Assert.Equal(700, cheque.Price);
        Assert.Equal("علی", cheque.Person.Name);

        var doc = db.Accounts.GetDocFromReference(DocReferenceTypes.Receive, receive.Id);
        Assert.Equal(doc.UId, cheque.Doc.UId);
        Assert.Equal(DocCats.Receive, doc.Cat);
        Assert.Equal([(db.Cash.Id, ArticleNature.Debtor, 500m), (db.Customers.Id, ArticleNature.Walfare, 500m),
                      (db.ChequesInHand.Id, ArticleNature.Debtor, 700m), (db.Customers.Id, ArticleNature.Walfare, 700m)],
            doc.Children.OrderBy(a => a.Id).Select(a => (a.AccountId, a.Type, a.Amount)));
        Assert.All(doc.Children.Where(a => a.Type == ArticleNature.Walfare), a => Assert.Equal(db.Ali.Id, a.FloatDocArticles.Single().FloatItemId));

        var listed = Assert.Single(await service.GetReceives(new ExFindRequest()));
        Assert.Equal(1200, listed.TotalPrice);
        Assert.Equal(doc.UId, listed.DocUId);
    }

    [Fact]
    public async Task A_receipt_that_fails_to_save_leaves_nothing_behind()
    {
        using var db = new ExchequerDb();
        var article = db.CashArticle(500, db.Ali);
        article.FloatGroup = null;
        article.FloatGroupId = 999;

        var error = await Assert.ThrowsAsync<Exception>(() => db.Receive(1, article));

        Assert.Equal("اشکال در ثبت، لطفا مجددا تلاش کنید", error.Message);
        var context = db.FreshContext();
        Assert.Empty(context.ExReceives);
        Assert.Empty(context.AccDocs);
    }

    [Fact]
    public async Task A_receipt_whose_voucher_cannot_be_built_does_not_block_the_next_one()
    {
        using var db = new ExchequerDb();
        var article = db.CashArticle(500, db.Ali);
        article.Person = null;
        await Assert.ThrowsAnyAsync<Exception>(() => db.Receive(1, article));

        await db.Receive(1, db.CashArticle(500, db.Ali));

        Assert.Single(db.FreshContext().ExReceives);
    }

    [Fact]
    public async Task A_payment_issues_our_cheque_and_spends_a_received_one()
    {
        using var db = new ExchequerDb();
        var received = (await db.Receive(1, db.ChequeArticle(700, db.Ali, "111"))).ReceiveArticles.Single().Cheque;
        var payment = await db.Service.InsertPayment(new ExPayments
        {
            UId = await db.Service.GetLatestPaymentUId(), Date = new DateTime(2024, 5, 10), Desc = "پرداخت", SaleMaliId = ConstValues.SaleMali.Id,
            UserId = ConstValues.User.Id,
            PaymentArticles =
            [
                new ExPaymentArticles
                {
                    PaymentType = PaymentTypes.NoCollected, Price = 300, FromAccount = db.ChequesPayable, ToAccount = db.Suppliers,
                    FloatGroup = db.Group, Person = db.Reza,
                    Cheque = new ExCheques { PaymentUId = 1, Number = "900", Price = 300, ReceiptDate = new DateTime(2024, 7, 1) }
                },
                new ExPaymentArticles
                {
                    PaymentType = PaymentTypes.Received, Price = 700, FromAccount = db.ChequesInHand, ToAccount = db.Suppliers,
                    FloatGroup = db.Group, Person = db.Reza, ReceivedCheque = received
                }
            ]
        });

        Assert.Equal(1, payment.UId);
        Assert.Equal(new[] { 2, 2 }, new[] { await db.Service.GetLatestPaymentUId(), await db.Service.GetLatestPaymentChequeUId() });
        var service = db.Fresh();
        var listed = Assert.Single(await service.GetPayments(new ExFindRequest()));
        Assert.Equal(1000, listed.TotalPrice);
        Assert.Equal(1, service.GetPaymentsCount(new ExFindRequest()));
        var ours = Assert.Single(await service.GetCheques(ChequeStatuses.Issued));
        Assert.True(ours.Cheque.IsOurs);
        Assert.Equal("900", ours.Cheque.Number);
        var spent = Assert.Single(await service.GetCheques(ChequeStatuses.Spent));
        Assert.Equal(received.Id, spent.Cheque.Id);
        Assert.Equal(2, spent.Cheque.ChequeStatuses.Max(a => a.Row));

        var doc = db.Accounts.GetDocFromReference(DocReferenceTypes.Payment, payment.Id);
        Assert.Equal(DocCats.Payment, doc.Cat);
        Assert.Equal(1000, doc.Children.Where(a => a.Type == ArticleNature.Debtor).Sum(a => a.Amount));
        Assert.Equal(1000, doc.Children.Where(a => a.Type == ArticleNature.Walfare).Sum(a => a.Amount));

        // Editing the payment first undoes the Spent statuses; the issued cheque's status is kept.
        await db.Service.RemoveLatestChequeStatuses([received.Id, ours.Cheque.Id]);
        var statuses = await db.Fresh().GetSimpleChequeStatuses(received.Id);
        Assert.Equal(ChequeStatuses.Addition, Assert.Single(statuses).ChequeStatus);
        Assert.Single(await db.Fresh().GetCheques(ChequeStatuses.Issued));
    }

    [Fact]
    public async Task A_payment_spends_a_received_cheque_picked_from_the_dialogs_list()
    {
        using var db = new ExchequerDb();
        await db.Receive(1, db.ChequeArticle(700, db.Ali, "111"));
        var picked = Assert.Single(await db.Service.GetCheques(ChequeStatuses.ReceivedCheques)).Cheque;
        var payment = await db.Service.InsertPayment(new ExPayments
        {
            UId = 1, Date = new DateTime(2024, 5, 10), SaleMaliId = ConstValues.SaleMali.Id, UserId = ConstValues.User.Id,
            PaymentArticles = [new ExPaymentArticles
            {
                PaymentType = PaymentTypes.ReceivedCheques, Price = 700, FromAccount = db.ChequesInHand, ToAccount = db.Suppliers,
                FloatGroup = db.Group, Person = db.Reza, ReceivedChequeId = picked.Id, ReceivedCheque = picked
            }]
        });

        var service = db.Fresh();
        Assert.Single(db.FreshContext().ExCheques);
        Assert.Equal(picked.Id, Assert.Single(await service.GetCheques(ChequeStatuses.Spent)).Cheque.Id);
        Assert.Equal(700, db.Accounts.GetDocFromReference(DocReferenceTypes.Payment, payment.Id).Children.Where(a => a.Type == ArticleNature.Debtor).Sum(a => a.Amount));
    }

    [Fact]
    public async Task A_status_change_books_a_voucher_and_adds_a_history_row_that_removing_takes_back()
    {
        using var db = new ExchequerDb();
        var cheque = (await db.Receive(1, db.ChequeArticle(700, db.Ali, "111"))).ReceiveArticles.Single().Cheque;
        Assert.Empty(await db.Service.GetChequeStatuses(cheque.Id));

        var sending = await db.Service.AddChequeStatus(new ExChequeStatuses
        {
            ChequeId = cheque.Id, ChequeStatus = ChequeStatuses.Sending, Row = 2, Date = new DateTime(2024, 6, 2), AccountId = db.Sending.Id,
            FloatGroupId = db.Group.Id, PersonId = db.Reza.Id, UserId = ConstValues.User.Id
        }, db.Sending.Id, db.ChequesInHand.Id, cheque.ChequeStatuses.Single());

        var history = Assert.Single(await db.Fresh().GetChequeStatuses(cheque.Id));
        Assert.Equal(ChequeStatuses.Sending, history.ChequeStatus.ChequeStatus);
        Assert.Equal("رضا", history.ChequeStatus.Person.Name);
        var doc = db.Accounts.GetDocFromReference(DocReferenceTypes.ChequeStatus, sending.Id);
        Assert.Equal(history.DocUId, doc.UId);
        Assert.Equal(DocCats.Exchequer, doc.Cat);
        var debit = doc.Children.Single(a => a.Type == ArticleNature.Debtor);
        Assert.Equal((db.Sending.Id, 700m, db.Reza.Id), (debit.AccountId, debit.Amount, debit.FloatDocArticles.Single().FloatItemId));
        Assert.Equal(db.ChequesInHand.Id, doc.Children.Single(a => a.Type == ArticleNature.Walfare).AccountId);
        Assert.Equal(ChequeStatuses.Sending, Assert.Single(await db.Fresh().GetCheques(ChequeStatuses.Sending)).ChequeStatus);

        await db.Service.RemoveLatestChequeStatus(sending);

        Assert.Empty(await db.Fresh().GetChequeStatuses(cheque.Id));
        Assert.Null(db.FreshContext().AccDocReferences.FirstOrDefault(a => a.ChequeStatusId == sending.Id));
        Assert.Equal(ChequeStatuses.Addition, Assert.Single(await db.Fresh().GetCheques((ExFindRequest)null)).ChequeStatus);
    }

    [Fact]
    public async Task A_return_after_sending_also_reverses_the_uncleared_cheque_accounts()
    {
        using var db = new ExchequerDb();
        var notCleared1 = new AccAccounts { Code = "1104", Desc = "چک های وصول نشده" };
        var notCleared2 = new AccAccounts { Code = "1105", Desc = "طرف چک های وصول نشده" };
        db.Context.AddRange(new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.AccsRecieveChequesNotClearedRow1, Account = notCleared1 },
            new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.AccsRecieveChequesNotClearedRow2, Account = notCleared2 });
        await db.Context.SaveChangesAsync();
        var cheque = (await db.Receive(1, db.ChequeArticle(700, db.Ali, "111"))).ReceiveArticles.Single().Cheque;
        var sending = await db.Service.AddChequeStatus(new ExChequeStatuses
        {
            ChequeId = cheque.Id, ChequeStatus = ChequeStatuses.Sending, Row = 2, Date = DateTime.Today, AccountId = db.Sending.Id, UserId = ConstValues.User.Id
        }, db.Sending.Id, db.ChequesInHand.Id, cheque.ChequeStatuses.First());

        var back = await db.Service.AddChequeStatus(new ExChequeStatuses
        {
            ChequeId = cheque.Id, ChequeStatus = ChequeStatuses.Return, Row = 3, Date = DateTime.Today, AccountId = db.Customers.Id, UserId = ConstValues.User.Id
        }, db.Customers.Id, db.Sending.Id, sending);

        var doc = db.Accounts.GetDocFromReference(DocReferenceTypes.ChequeStatus, back.Id);
        Assert.Equal([(db.Customers.Id, ArticleNature.Debtor), (db.Sending.Id, ArticleNature.Walfare), (notCleared1.Id, ArticleNature.Walfare), (notCleared2.Id, ArticleNature.Debtor)],
            doc.Children.OrderBy(a => a.Id).Select(a => (a.AccountId, a.Type)));
        Assert.All(doc.Children, a => Assert.Equal(700, a.Amount));
        Assert.Equal(db.Ali.Id, doc.Children.Single(a => a.AccountId == notCleared2.Id).FloatDocArticles.Single().FloatItemId);
    }

    [Fact]
    public async Task A_paid_cheque_given_back_takes_its_accounts_and_party_from_the_payment_line()
    {
        using var db = new ExchequerDb();
        await db.Service.InsertPayment(new ExPayments
        {
            UId = 1, Date = new DateTime(2024, 5, 10), SaleMaliId = ConstValues.SaleMali.Id, UserId = ConstValues.User.Id,
            PaymentArticles = [new ExPaymentArticles
            {
                PaymentType = PaymentTypes.NoCollected, Price = 300, FromAccount = db.ChequesPayable, ToAccount = db.Suppliers,
                FloatGroup = db.Group, Person = db.Reza, Cheque = new ExCheques { PaymentUId = 1, Number = "900", Price = 300, ReceiptDate = DateTime.Today }
            }]
        });
        var cheque = Assert.Single(await db.Fresh().GetCheques(ChequeStatuses.Issued));

        await db.Service.OwdatCheque(cheque, new DateTime(2024, 8, 1));

        var status = (await db.Fresh().GetSimpleChequeStatuses(cheque.Cheque.Id)).Single(a => a.Row == 2);
        Assert.Equal((ChequeStatuses.ReverCharge, db.Reza.Id, new DateTime(2024, 8, 1)), (status.ChequeStatus, status.PersonId, status.Date));
        var doc = db.Accounts.GetDocFromReference(DocReferenceTypes.ChequeStatus, status.Id);
        Assert.Equal("بابت عودت چک 900", doc.Desc);
        var debit = doc.Children.Single(a => a.Type == ArticleNature.Debtor);
        var credit = doc.Children.Single(a => a.Type == ArticleNature.Walfare);
        Assert.Equal((db.ChequesPayable.Id, true), (debit.AccountId, debit.FloatDocArticles is null || debit.FloatDocArticles.Count == 0));
        Assert.Equal((db.Suppliers.Id, db.Reza.Id), (credit.AccountId, credit.FloatDocArticles.Single().FloatItemId));
    }

    [Fact]
    public async Task Banks_keep_their_notebooks_and_a_notebook_with_a_used_page_cannot_be_deleted()
    {
        using var db = new ExchequerDb();
        var bank = await db.Service.InsertBank(new ExBanks
        {
            UId = await db.Service.GetLatestBankUId(), Name = "ملت", BankAccountId = db.Cash.Id, PayableAccountId = db.ChequesPayable.Id,
            UponReceptAccountId = db.ChequesInHand.Id,
            Notebooks =
            [
                new ExCheckNotebooks { Name = "دسته 1", PagesCount = 2, Pages = [new() { Page = 1, Number = "501" }, new() { Page = 2, Number = "502" }] },
                new ExCheckNotebooks { Name = "دسته 2", PagesCount = 1, Pages = [new() { Page = 1, Number = "601" }] }
            ]
        });
        Assert.Equal(2, await db.Service.GetLatestBankUId());
        var notebooks = await db.Fresh().GetBankNotebooks(bank.Id);
        Assert.Equal([2, 1], notebooks.Select(a => a.Pages.Count));
        var used = notebooks.Single(a => a.Name == "دسته 1");
        Assert.True(await db.Service.CanNotebookDeleted(used.Id));

        await db.Service.InsertCheuqe(new ExCheques
        {
            PaymentUId = await db.Service.GetLatestPaymentChequeUId(), IsOurs = true, Number = "501", Price = 100, ReceiptDate = DateTime.Today,
            BankId = bank.Id, NotebookPageId = used.Pages.First(a => a.Number == "501").Id
        }, db.ChequesPayable.Id, db.Suppliers.Id);

        Assert.False(await db.Service.CanNotebookDeleted(used.Id));
        await db.Service.RemoveNotebook(notebooks.Single(a => a.Name == "دسته 2"));
        var loaded = Assert.Single(await db.Fresh().GetBanks());
        Assert.Equal("دسته 1", Assert.Single(loaded.Notebooks).Name);
        Assert.Equal(db.Cash.Id, loaded.BankAccount.Id);
        Assert.Equal(["501"], await db.Fresh().GetAllChequeNumbers());
    }

    [Fact]
    public async Task Reports_and_lists_keep_to_their_filters()
    {
        using var db = new ExchequerDb();
        await db.Receive(1, db.CashArticle(500, db.Ali), db.ChequeArticle(700, db.Ali, "111"));
        await db.Receive(2, db.CashArticle(200, db.Reza));
        var service = db.Fresh();

        var rows = (await service.GetReceiveReport(new ExFindRequest())).ToList();
        Assert.Equal([(1, 500m, "علی"), (2, 700m, "علی"), (3, 200m, "رضا")], rows.Select(a => (a.Row, a.Price, a.Person)));
        var chequeRow = Assert.Single(await service.GetReceiveReport(new ExFindRequest { ReceiveType = ReceiveTypes.Cheque, ChequeStatus = ChequeStatuses.Addition }));
        Assert.Equal(("111", "ملت", "مشتریان"), (chequeRow.ChequeNumber, chequeRow.Bank, chequeRow.PersonGroup));
        Assert.Empty(await service.GetReceiveReport(new ExFindRequest { ChequeStatus = ChequeStatuses.Sending }));
        Assert.Single(await service.GetReceiveReport(new ExFindRequest { PersonId = db.Reza.Id }));

        Assert.Equal([2], (await service.GetReceives(new ExFindRequest { PersonId = db.Reza.Id })).Select(a => a.Receive.UId));
        Assert.Equal([2], (await service.GetReceives(new ExFindRequest { Skip = 0, Take = 1 })).Select(a => a.Receive.UId));
        Assert.Equal([1], (await service.GetReceives(new ExFindRequest { ChequeNumber = "111" })).Select(a => a.Receive.UId));
        Assert.Empty(await service.GetReceives(new ExFindRequest { FromDate = new DateTime(2024, 5, 2) }));
    }
}
