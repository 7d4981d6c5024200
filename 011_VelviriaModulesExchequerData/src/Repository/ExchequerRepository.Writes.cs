/*
 * Reads and writes exchequer receipts, payments, cheques, banks and cheque notebooks through an EF
 * Core context. Receipt queries keep only rows that are not soft-deleted and whose SaleMaliId
 * matches the current ConstValues.SaleMali. Each insert, update and remove calls SaveChangesAsync
 * at once, so each call stands as its own save. A caller that needs several of these calls to
 * succeed or fail together wraps them between BeginTransaction and CommitTransaction or
 * RollbackTransaction. The private UId helpers give the next sequence number as the stored maximum
 * plus one.
 */
using Velviria.Models.Entities;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velviria.Modules.Exchequer.Data.Repository;
public partial class ExchequerRepository : Contracts.IExchequerRepository
{
    /// <summary>
    /// Yields null when no live receipt of the current SaleMali has this id. Include is repeated
    /// before each ThenInclude because every ThenInclude branches from the latest Include, so the
    /// articles load with their bank, cheque, both accounts and person.
    /// </summary>
    public async Task<Models.Dtos.ReceiveDto> GetReceive(int receiveId)
    {
        return await context.ExReceives
                        .Where(a => a.IsDeleted == false && a.SaleMaliId == Libs.Data.ConstValues.SaleMali.Id && a.Id == receiveId)
                        .Include(a => a.ReceiveArticles)
                        .ThenInclude(a => a.Bank)
                        .Include(a => a.ReceiveArticles)
                        .ThenInclude(a => a.Cheque)
                        .Include(a => a.ReceiveArticles)
                        .ThenInclude(a => a.FromAccount)
                        .Include(a => a.ReceiveArticles)
                        .ThenInclude(a => a.ToAccount)
                        .Include(a => a.ReceiveArticles)
                        .ThenInclude(a => a.Person)
                        .Include(a => a.DocReference)
                        .ThenInclude(a => a.Doc)
                        .Include(a => a.User)
                        .Select(a => new Models.Dtos.ReceiveDto
                        {
                            Receive = a,
                        }).FirstOrDefaultAsync();

    }

    /// <summary>
    /// Sums article prices per PersonId across the current SaleMali's live receipts; with no
    /// receipts the dictionary is empty.
    /// </summary>
    public async Task<Dictionary<int, decimal>> GetReceives(Models.Dtos.ReceiveFindRequest receiveFindRequest)
    {
        var query = context.ExReceives
            .Where(a => !a.IsDeleted && a.SaleMaliId == Libs.Data.ConstValues.SaleMali.Id);
        // Articles are pulled into memory first, so grouping and summing run client-side; for
        // example, articles of 100 and 250 for person 5 and 40 for person 7 give {5: 350, 7: 40}.
        var articles = await query.SelectMany(a => a.ReceiveArticles).ToListAsync();
        return articles
            .GroupBy(a => a.PersonId)
            .ToDictionary(a => a.Key, a => a.Sum(x => x.Price));
    }

    /// <summary>
    /// The total of the fiscal year's receipts, for the list's page count; the request's Skip and
    /// Take are not applied.
    /// </summary>
    public int GetReceivesCount(Velviria.Models.Dtos.FindRequest request)
    {
        return context.ExReceives
            .Where(a => !a.IsDeleted && a.SaleMaliId == Libs.Data.ConstValues.SaleMali.Id)
            .Count();
    }

    public async Task<IEnumerable<Models.Dtos.ChequeDto>> GetSimpleCheques()
    {
        return await context.ExCheques
            .Include(a => a.Person)
            .Select(a => new Models.Dtos.ChequeDto
            {
                Cheque = a
            }).ToListAsync();
    }

    public async Task<IEnumerable<ExChequeStatuses>> GetSimpleChequeStatuses(int chequeId)
    {
        return await context.ExChequeStatuses.Where(a => a.ChequeId == chequeId).ToListAsync();
    }

    public async Task<ExBanks> InsertBank(ExBanks bank)
    {
        await context.ExBanks.AddAsync(bank);
        await context.SaveChangesAsync();
        return bank;
    }

    public async Task<ExCheques> InsertCheque(ExCheques cheque)
    {
        await context.ExCheques.AddAsync(cheque);
        await context.SaveChangesAsync();
        return cheque;
    }

    public async Task<ExPayments> InsertPayment(ExPayments payment)
    {
        // A received cheque is a stored row: the article points at the tracked one, not a copy to add.
        foreach (var article in payment.PaymentArticles.Where(a => a.ReceivedCheque != null))
            article.ReceivedCheque = await context.ExCheques.Include(a => a.ChequeStatuses).FirstAsync(a => a.Id == article.ReceivedCheque.Id);
        // The swapped-in cheques are already tracked as existing rows, so adding the payment graph
        // inserts the payment and its articles without adding those cheques again.
        await context.ExPayments.AddAsync(payment);
        await context.SaveChangesAsync();
        return payment;
    }

    public async Task<ExReceives> InsertReceive(ExReceives receive)
    {
        await context.ExReceives.AddAsync(receive);
        await context.SaveChangesAsync();
        return receive;
    }

    private async Task<int> GetBankUId()
    {
        var uId = await context.ExBanks.OrderByDescending(a => a.UId).FirstOrDefaultAsync();
        // An empty table gives 1, and a highest UId of 41 gives 42.
        return uId == null ? 1 : uId.UId + 1;
    }

    private async Task<int> GetReceiveUId()
    {
        // Only receipts of the current SaleMali are counted, so receipt numbering starts again at
        // 1 in each one.
        var uId = await context.ExReceives.Where(a => a.SaleMaliId == Libs.Data.ConstValues.SaleMali.Id).OrderByDescending(a => a.UId).FirstOrDefaultAsync();
        return uId == null ? 1 : uId.UId + 1;
    }

    private async Task<int> GetChequeUId()
    {
        var uId = await context.ExCheques.OrderByDescending(a => a.UId).FirstOrDefaultAsync();
        return uId == null ? 1 : uId.UId + 1;
    }

    private async Task<int> GetChequePaymentUId()
    {
        // This sequence runs only over cheques with IsOurs set and is kept apart from the general
        // cheque UId.
        var uId = await context.ExCheques.Where(a => a.IsOurs).OrderByDescending(a => a.PaymentUId).FirstOrDefaultAsync();
        return uId == null ? 1 : uId.PaymentUId + 1;
    }

    public async Task RemoveCheque(ExCheques cheque)
    {
        context.ExCheques.Remove(cheque);
        await context.SaveChangesAsync();
    }

    public async Task RemoveChequesStatuses(List<ExChequeStatuses> statuses)
    {
        context.Set<ExChequeStatuses>().RemoveRange(statuses);
        await context.SaveChangesAsync();
    }

    public async Task RemoveChequeStatus(ExChequeStatuses chequeStatus)
    {
        context.ExChequeStatuses.Remove(chequeStatus);
        await context.SaveChangesAsync();
    }

    public async Task RemoveNotebook(ExCheckNotebooks notebook)
    {
        // The notebook is looked up again by Id, so the context's own instance is removed and not
        // the one passed in.
        var oldNotebook = await context.Set<ExCheckNotebooks>().FindAsync(notebook.Id);
        context.Set<ExCheckNotebooks>().Remove(oldNotebook);
        await context.SaveChangesAsync();
    }

    public async Task RemoveReceive(ExReceives receive)
    {
        context.ExReceives.Remove(receive);
        await context.SaveChangesAsync();
    }

    public async Task<ExBanks> UpdateBank(ExBanks preBank)
    {
        // Update attaches the bank and every entity it reaches: those with a key set are marked
        // modified and those without one are added.
        context.ExBanks.Update(preBank);
        await context.SaveChangesAsync();
        return preBank;
    }

    public async Task<ExCheques> UpdateCheque(ExCheques editedCheque)
    {
        context.ExCheques.Update(editedCheque);
        await context.SaveChangesAsync();
        return editedCheque;
    }

    public async Task<Models.Dtos.PaymentDto> UpdatePayment(ExPayments payment)
    {
        // Update marks the whole payment graph, articles included, so keyed rows are written back
        // and keyless new articles are inserted.
        context.ExPayments.Update(payment);
        await context.SaveChangesAsync();
        return new Models.Dtos.PaymentDto
        {
            Payment = payment,
        };

    }

    public async Task<Models.Dtos.ReceiveDto> UpdateReceive(Models.Dtos.ReceiveDto preReceive)
    {
        // Only the entity inside the DTO is saved, and the same DTO is returned to the caller.
        context.ExReceives.Update(preReceive.Receive);
        await context.SaveChangesAsync();
        return preReceive;
    }

    /// <summary>
    /// Commit and Rollback act on the context's current transaction, so they need this call to have
    /// run first on the same context.
    /// </summary>
    public async Task<Microsoft.EntityFrameworkCore.Storage.IDbContextTransaction> BeginTransaction()
    {
        return await context.Database.BeginTransactionAsync();
    }

    public async Task CommitTransaction()
    {
        await context.Database.CommitTransactionAsync();
    }

    public async Task RollbackTransaction()
    {
        await context.Database.RollbackTransactionAsync();
    }
}
