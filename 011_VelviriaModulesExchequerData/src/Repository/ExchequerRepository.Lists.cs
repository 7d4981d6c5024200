using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Exchequer.Data.Models.Dtos;

namespace Velviria.Modules.Exchequer.Data.Repository;

// The serials, lists and reports the service asks for that the other pieces lack: ExchequerRepository.PaymentStatuses.cs
// holds another schema's version of them and stays out of the build. The serials use the private
// helpers of ExchequerRepository.Writes.cs.
public partial class ExchequerRepository
{
    public async Task<int> GetLatestBankUId() => await GetBankUId();

    public async Task<int> GetLatestExchequerUId() => await GetReceiveUId();

    public async Task<int> GetLatestChequeUId() => await GetChequeUId();

    public async Task<int> GetLatestPaymentChequeUId() => await GetChequePaymentUId();

    // Payment serials restart per fiscal year, like receives.
    public async Task<int> GetLatestPaymentUId()
    {
        var last = await context.ExPayments.Where(a => a.SaleMaliId == ConstValues.SaleMali.Id).OrderByDescending(a => a.UId).FirstOrDefaultAsync();
        return last == null ? 1 : last.UId + 1;
    }

    // The highest-Row status of each cheque; a cheque with no status gives no entry.
    public async Task<List<ExChequeStatuses>> GetLatestChequesStatuses(List<int> chequeIds) =>
        await context.ExChequeStatuses.Where(a => chequeIds.Contains(a.ChequeId)
                && !context.ExChequeStatuses.Any(b => b.ChequeId == a.ChequeId && b.Row > a.Row))
            .ToListAsync();

    // The payment line that issued the cheque.
    public async Task<ExPaymentArticles> GetPaymentArticleContainsCheque(int chequeId) =>
        await context.ExPaymentArticles.FirstOrDefaultAsync(a => a.ChequeId == chequeId);

    public async Task<IEnumerable<ReceiveDto>> GetReceives(ExFindRequest request) =>
        await FilterReceives(request)
            .OrderByDescending(a => a.UId)
            .Skip(request.Skip.GetValueOrDefault())
            .Take(request.Take.GetValueOrDefault(int.MaxValue))
            .Include(a => a.ReceiveArticles).ThenInclude(a => a.Cheque).ThenInclude(a => a.ChequeStatuses)
            .Include(a => a.ReceiveArticles).ThenInclude(a => a.Person)
            .Include(a => a.ReceiveArticles).ThenInclude(a => a.FloatGroup)
            .Include(a => a.ReceiveArticles).ThenInclude(a => a.Bank)
            .Include(a => a.ReceiveArticles).ThenInclude(a => a.FromAccount)
            .Include(a => a.ReceiveArticles).ThenInclude(a => a.ToAccount)
            .Include(a => a.DocReference).ThenInclude(a => a.Doc)
            .Include(a => a.User)
            .AsSplitQuery()
            .Select(a => new ReceiveDto { Receive = a })
            .ToListAsync();

    public async Task<IEnumerable<PaymentDto>> GetPayments(ExFindRequest request) =>
        await FilterPayments(request)
            .OrderByDescending(a => a.UId)
            .Skip(request.Skip.GetValueOrDefault())
            .Take(request.Take.GetValueOrDefault(int.MaxValue))
            .Include(a => a.PaymentArticles).ThenInclude(a => a.Cheque).ThenInclude(a => a.ChequeStatuses)
            .Include(a => a.PaymentArticles).ThenInclude(a => a.Cheque).ThenInclude(a => a.Bank)
            .Include(a => a.PaymentArticles).ThenInclude(a => a.ReceivedCheque).ThenInclude(a => a.ChequeStatuses)
            .Include(a => a.PaymentArticles).ThenInclude(a => a.Person)
            .Include(a => a.PaymentArticles).ThenInclude(a => a.FloatGroup)
            .Include(a => a.PaymentArticles).ThenInclude(a => a.Bank)
            .Include(a => a.PaymentArticles).ThenInclude(a => a.FromAccount)
            .Include(a => a.PaymentArticles).ThenInclude(a => a.ToAccount)
            .Include(a => a.DocReference).ThenInclude(a => a.Doc)
            .Include(a => a.User)
            .AsSplitQuery()
            .Select(a => new PaymentDto { Payment = a })
            .ToListAsync();

    // Counts every payment the filter matches, so the pager's total covers all pages.
    public int GetPaymentsCount(ExFindRequest request) => FilterPayments(request).Count();

    public async Task<IEnumerable<ExReportDto>> GetReceiveReport(ExFindRequest req)
    {
        var q = context.ExReceiveArticles.Where(a => !a.Receive.IsDeleted && a.Receive.SaleMaliId == ConstValues.SaleMali.Id);
        if (req.FromDate != null) q = q.Where(a => a.Receive.Date.Date >= req.FromDate.Value.Date);
        if (req.UntilDate != null) q = q.Where(a => a.Receive.Date.Date <= req.UntilDate.Value.Date);
        if (req.ReceiptFromDate != null) q = q.Where(a => a.Cheque.ReceiptDate.Date >= req.ReceiptFromDate.Value.Date);
        if (req.ReceiptUntilDate != null) q = q.Where(a => a.Cheque.ReceiptDate.Date <= req.ReceiptUntilDate.Value.Date);
        if (req.ReceiveType != null) q = q.Where(a => a.ReceiveType == req.ReceiveType);
        if (req.PersonId != null) q = q.Where(a => a.PersonId == req.PersonId);
        if (req.FloatGroupId != null) q = q.Where(a => a.FloatGroupId == req.FloatGroupId);
        if (req.BankId != null) q = q.Where(a => a.BankId == req.BankId || a.Cheque.BankId == req.BankId);
        if (req.ChequeStatus != null)
            q = q.Where(a => a.Cheque.ChequeStatuses.OrderByDescending(x => x.Row).Select(x => (ChequeStatuses?)x.ChequeStatus).FirstOrDefault() == req.ChequeStatus);

        var articles = await q.Include(a => a.Receive).Include(a => a.Person).Include(a => a.FloatGroup).Include(a => a.Bank)
            .Include(a => a.Cheque).ThenInclude(a => a.Bank)
            .Include(a => a.Cheque).ThenInclude(a => a.ChequeStatuses).ThenInclude(a => a.Person)
            .Include(a => a.Cheque).ThenInclude(a => a.ChequeStatuses).ThenInclude(a => a.Account)
            .OrderBy(a => a.Receive.Date).ThenBy(a => a.Receive.UId)
            .AsSplitQuery().AsNoTracking().ToListAsync();

        return articles.Select((a, i) => new ExReportDto
        {
            Row = i + 1,
            Cheque = a.Cheque,
            Date = a.Receive.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
            Type = a.ReceiveType.GetDescription(),
            Price = a.Price,
            Person = a.Person?.Name,
            PersonGroup = a.FloatGroup?.Name,
            Babat = new Velviria.Models.Dtos.ReceiveArticleDto { ReceiveArticle = a }.Babat,
            ArticleDesc = a.Desc,
            Peygiri = a.PeygiriNum,
            Bank = a.Bank?.Name ?? a.Cheque?.Bank?.Name ?? a.Cheque?.BankName,
            Desc = a.Receive.Desc
        }).ToList();
    }

    // A payment line's cheque is the one it issued or, failing that, the received cheque it spent.
    public async Task<IEnumerable<ExReportDto>> GetPaymentReport(ExFindRequest req)
    {
        var q = context.ExPaymentArticles.Where(a => !a.Payment.IsDeleted && a.Payment.SaleMaliId == ConstValues.SaleMali.Id);
        if (req.FromDate != null) q = q.Where(a => a.Payment.Date.Date >= req.FromDate.Value.Date);
        if (req.UntilDate != null) q = q.Where(a => a.Payment.Date.Date <= req.UntilDate.Value.Date);
        if (req.ReceiptFromDate != null) q = q.Where(a => (a.Cheque ?? a.ReceivedCheque).ReceiptDate.Date >= req.ReceiptFromDate.Value.Date);
        if (req.ReceiptUntilDate != null) q = q.Where(a => (a.Cheque ?? a.ReceivedCheque).ReceiptDate.Date <= req.ReceiptUntilDate.Value.Date);
        if (req.PaymentType != null) q = q.Where(a => a.PaymentType == req.PaymentType);
        if (req.PersonId != null) q = q.Where(a => a.PersonId == req.PersonId);
        if (req.FloatGroupId != null) q = q.Where(a => a.FloatGroupId == req.FloatGroupId);
        if (req.BankId != null) q = q.Where(a => a.BankId == req.BankId || a.Cheque.BankId == req.BankId || a.ReceivedCheque.BankId == req.BankId);
        if (req.ChequeStatus != null)
            q = q.Where(a => (a.ChequeId != null ? a.Cheque : a.ReceivedCheque).ChequeStatuses.OrderByDescending(x => x.Row).Select(x => (ChequeStatuses?)x.ChequeStatus).FirstOrDefault() == req.ChequeStatus);

        var articles = await q.Include(a => a.Payment).Include(a => a.Person).Include(a => a.FloatGroup).Include(a => a.Bank)
            .Include(a => a.Cheque).ThenInclude(a => a.Bank)
            .Include(a => a.Cheque).ThenInclude(a => a.ChequeStatuses).ThenInclude(a => a.Person)
            .Include(a => a.Cheque).ThenInclude(a => a.ChequeStatuses).ThenInclude(a => a.Account)
            .Include(a => a.ReceivedCheque).ThenInclude(a => a.Bank)
            .Include(a => a.ReceivedCheque).ThenInclude(a => a.ChequeStatuses).ThenInclude(a => a.Person)
            .Include(a => a.ReceivedCheque).ThenInclude(a => a.ChequeStatuses).ThenInclude(a => a.Account)
            .OrderBy(a => a.Payment.Date).ThenBy(a => a.Payment.UId)
            .AsSplitQuery().AsNoTracking().ToListAsync();

        return articles.Select((a, i) =>
        {
            var cheque = a.Cheque ?? a.ReceivedCheque;
            return new ExReportDto
            {
                Row = i + 1,
                Cheque = cheque,
                Date = a.Payment.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
                Type = a.PaymentType.GetDescription(),
                Price = a.Price,
                Person = a.Person?.Name,
                PersonGroup = a.FloatGroup?.Name,
                Babat = new PaymentArticleDto { PaymentArticle = a }.Babat,
                ArticleDesc = a.Desc,
                Peygiri = a.PeygiriNum,
                Bank = a.Bank?.Name ?? cheque?.Bank?.Name ?? cheque?.BankName,
                Desc = a.Payment.Desc
            };
        }).ToList();
    }

    // The list filter of the receive screen: every set field narrows, and an article field matches
    // when any article of the receive has it.
    private IQueryable<ExReceives> FilterReceives(ExFindRequest r)
    {
        var q = context.ExReceives.Where(a => a.SaleMaliId == ConstValues.SaleMali.Id);
        if (r.FromDate != null) q = q.Where(a => a.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.Date.Date <= r.UntilDate.Value.Date);
        if (r.FromNum != null) q = q.Where(a => a.UId >= r.FromNum);
        if (r.UntilNum != null) q = q.Where(a => a.UId <= r.UntilNum);
        if (r.UserId != null) q = q.Where(a => a.UserId == r.UserId);
        if (!string.IsNullOrEmpty(r.TxDesc)) q = q.Where(a => a.Desc.Contains(r.TxDesc));
        if (r.PersonId != null) q = q.Where(a => a.ReceiveArticles.Any(x => x.PersonId == r.PersonId));
        if (r.FloatGroupId != null) q = q.Where(a => a.ReceiveArticles.Any(x => x.FloatGroupId == r.FloatGroupId));
        if (r.ReceiveType != null) q = q.Where(a => a.ReceiveArticles.Any(x => x.ReceiveType == r.ReceiveType));
        if (r.AccountId != null) q = q.Where(a => a.ReceiveArticles.Any(x => x.FromAccountId == r.AccountId || x.ToAccountId == r.AccountId));
        if (!string.IsNullOrEmpty(r.ArticleDesc)) q = q.Where(a => a.ReceiveArticles.Any(x => x.Desc.Contains(r.ArticleDesc)));
        if (!string.IsNullOrEmpty(r.ChequeNumber)) q = q.Where(a => a.ReceiveArticles.Any(x => x.Cheque.Number == r.ChequeNumber));
        return q;
    }

    private IQueryable<ExPayments> FilterPayments(ExFindRequest r)
    {
        var q = context.ExPayments.Where(a => a.SaleMaliId == ConstValues.SaleMali.Id);
        if (r.FromDate != null) q = q.Where(a => a.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.Date.Date <= r.UntilDate.Value.Date);
        if (r.FromNum != null) q = q.Where(a => a.UId >= r.FromNum);
        if (r.UntilNum != null) q = q.Where(a => a.UId <= r.UntilNum);
        if (r.UserId != null) q = q.Where(a => a.UserId == r.UserId);
        if (!string.IsNullOrEmpty(r.TxDesc)) q = q.Where(a => a.Desc.Contains(r.TxDesc));
        if (r.PersonId != null) q = q.Where(a => a.PaymentArticles.Any(x => x.PersonId == r.PersonId));
        if (r.FloatGroupId != null) q = q.Where(a => a.PaymentArticles.Any(x => x.FloatGroupId == r.FloatGroupId));
        if (r.PaymentType != null) q = q.Where(a => a.PaymentArticles.Any(x => x.PaymentType == r.PaymentType));
        if (r.AccountId != null) q = q.Where(a => a.PaymentArticles.Any(x => x.FromAccountId == r.AccountId || x.ToAccountId == r.AccountId));
        if (!string.IsNullOrEmpty(r.ArticleDesc)) q = q.Where(a => a.PaymentArticles.Any(x => x.Desc.Contains(r.ArticleDesc)));
        if (!string.IsNullOrEmpty(r.ChequeNumber)) q = q.Where(a => a.PaymentArticles.Any(x => x.Cheque.Number == r.ChequeNumber || x.ReceivedCheque.Number == r.ChequeNumber));
        return q;
    }
}
