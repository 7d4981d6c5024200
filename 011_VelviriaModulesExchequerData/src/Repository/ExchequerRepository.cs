/*
 * Reads and writes cheque data through an Entity Framework Core DatabaseContext: cheque status
 * rows, cheque notebooks with their pages, banks, and cheques with their status history and linked
 * documents. Every method queries or saves through the one injected context, so entities that
 * context tracks and any changes still pending are shared across calls on the same instance. The
 * add methods save at once with SaveChangesAsync. Most reads eager-load related rows with split
 * queries, and some wrap results in ChequeDto or ChequeStatusDto.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Repository.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Modules.Exchequer.Data.Repository;

public partial class ExchequerRepository : IExchequerRepository
{
    /// <summary>
    /// Shared by all methods; entities returned from tracked queries stay attached here, so a later
    /// SaveChangesAsync on this context also writes any edits made to them.
    /// </summary>
    private readonly DatabaseContext context;

    public ExchequerRepository(DatabaseContext context) => this.context = context;

    /// <summary>
    /// Adds and saves in one step and returns the same instance, so keys generated by the store on
    /// save are readable on the returned object.
    /// </summary>
    public async Task<ExChequeStatuses> AddChequeStatus(ExChequeStatuses newChequeStatus) {

        await context.ExChequeStatuses.AddAsync(newChequeStatus);
        await context.SaveChangesAsync();
        return newChequeStatus;
    }

    /// <summary>
    /// Uses the context-level AddRangeAsync, so each item's entity type is resolved from the item
    /// itself; an empty list leads to a save with nothing to write.
    /// </summary>
    public async Task AddChequeStatuses(List<ExChequeStatuses> chequeStatuses) {

        await context.AddRangeAsync(chequeStatuses);
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// True only when no cheque sits on a page of the notebook with this id; an id with no cheques,
    /// including one that matches no notebook, also yields true.
    /// </summary>
    public async Task<bool> CanNotebookDeleted(int id) =>

        await context.Set<ExCheques>().AnyAsync(a => a.NotebookPage.NotebookId == id) is false;

    /// <summary>
    /// Returns the number of every cheque in the table, with no filtering by bank or notebook and
    /// no removal of duplicates.
    /// </summary>
    public async Task<List<string>> GetAllChequeNumbers() =>

        await context.Set<ExCheques>().Select(a => a.Number).ToListAsync();

    /// <summary>
    /// AsSplitQuery loads notebooks and their pages in separate SQL queries instead of one join
    /// that would repeat each notebook row per page; the results stay tracked.
    /// </summary>
    public async Task<List<ExCheckNotebooks>> GetBankNotebooks(int bankId) =>

        await context.Set<ExCheckNotebooks>().Where(a => a.BankId == bankId).Include(a => a.Pages).AsSplitQuery().ToListAsync();

    /// <summary>
    /// Loads every bank with its three account links and its notebooks and pages; results are
    /// tracked.
    /// </summary>
    public async Task<IEnumerable<ExBanks>> GetBanks() =>

        await context.ExBanks.Include(a => a.BankAccount)
                                                .Include(a => a.UponReceptAccount)
                                                .Include(a => a.PayableAccount)
                                                .Include(a => a.Notebooks)
                                                .ThenInclude(a => a.Pages)
                                                .AsSplitQuery()
                                                .ToListAsync();

    /// <summary>
    /// Matches cheques through the payment article's PaymentId; AsNoTracking means edits to the
    /// returned entities are not saved unless they are attached again.
    /// </summary>
    public async Task<List<ExCheques>> GetChecks(int paymentId) =>

        await context.Set<ExCheques>().Where(a => a.PaymentArticle.PaymentId == paymentId)
                                                .Include(a => a.NotebookPage)
                                                .ThenInclude(a => a.Notebook)
                                                .Include(a => a.Person)
                                                .Include(a => a.Bank)
                                                .Include(a => a.ChequeStatuses)
                                                .Include(a => a.PaymentArticle)
                                                .AsNoTracking()
                                                .AsSplitQuery()
                                                .ToListAsync();

    /// <summary>
    /// A null request returns every cheque. Otherwise the compared date is ReceiptDate when
    /// IsFilterByReceiptDate is true, else the date of the linked receive, and both bounds are
    /// inclusive at day precision, so with FromDate and UntilDate on the same day a cheque from any
    /// hour of that day matches. A null bound falls back to default(DateTime).
    /// </summary>
    public async Task<IEnumerable<ChequeDto>> GetCheques(ExFindRequest request = null) =>

        await context.ExCheques.Where(a => request == null 
                                                            || ((request.IsFilterByReceiptDate.GetValueOrDefault() ? a.ReceiptDate.Date : a.ReceiveArticle.Receive.Date.Date) >= request.FromDate.GetValueOrDefault().Date
                                                                && (request.IsFilterByReceiptDate.GetValueOrDefault() ? a.ReceiptDate.Date : a.ReceiveArticle.Receive.Date.Date) <= request.UntilDate.GetValueOrDefault().Date))
                                                .Include(a => a.ChequeStatuses)
                                                .ThenInclude(a => a.Person)
                                                .Include(a => a.ChequeStatuses)
                                                .ThenInclude(a => a.User)
                                                .Include(a => a.ChequeStatuses)
                                                .ThenInclude(a => a.Account)
                                                .Include(a => a.Bank)
                                                .Include(a => a.Person)
                                                .Include(a => a.ChequeStatuses)
                                                .ThenInclude(a => a.DocReferences)
                                                .ThenInclude(a => a.Doc)
                                                .Include(a => a.ReceiveArticle)
                                                .ThenInclude(a => a.Receive)
                                                .ThenInclude(a => a.DocReference)
                                                .ThenInclude(a => a.Doc)
                                                .Include(a => a.PaymentArticle)
                                                .ThenInclude(a => a.Payment)
                                                .ThenInclude(a => a.DocReference)
                                                .ThenInclude(a => a.Doc)
                                                .Select(a => new ChequeDto {
                                                    Cheque = a
                                                })
                                                .AsSplitQuery()
                                                .ToListAsync();

    /// <summary>
    /// Keeps cheques whose Id appears in the list, so an empty list returns nothing; the status
    /// documents and bank are loaded, and the results are tracked.
    /// </summary>
    public async Task<List<ExCheques>> GetCheques(List<int> deletedCheques) =>

        await context.Set<ExCheques>().Where(a => deletedCheques.Any(x => x == a.Id))
                                                .Include(a => a.ChequeStatuses)
                                                .ThenInclude(a => a.DocReferences)
                                                .ThenInclude(a => a.Doc)
                                                .Include(a => a.Bank)
                                                .AsSplitQuery()
                                                .ToListAsync();

    /// <summary>
    /// The current status is the status row with the highest Row; the Any() check keeps First from
    /// running on a cheque with no statuses. Example: rows 1 (A) and 2 (B) match only when status
    /// is B.
    /// </summary>
    public async Task<IEnumerable<ChequeDto>> GetCheques(ChequeStatuses status) =>

        await context.Set<ExCheques>().Where(a => a.ChequeStatuses.Any()
                                                                    && (ChequeStatuses)a.ChequeStatuses.OrderByDescending(x => x.Row).First().ChequeStatus == status)
                                                .Include(a => a.ChequeStatuses)
                                                .Select(a => new ChequeDto {
                                                    Cheque = a
                                                })
                                                .AsSplitQuery()
                                                .AsNoTracking()
                                                .ToListAsync();

    /// <summary>
    /// Starts from document references rather than from status rows, so a status with no reference
    /// is left out and a status with several references appears once per reference; rows come back
    /// in ascending Row order.
    /// </summary>
    public async Task<IEnumerable<ChequeStatusDto>> GetChequeStatuses(int chequeId) =>

        await context.AccDocReferences.Where(a => a.ChequeStatus.ChequeId == chequeId)
                                                .Include(a => a.ChequeStatus)
                                                .ThenInclude(a => a.Person)
                                                .Include(a => a.Doc)
                                                .OrderBy(a => a.ChequeStatus.Row)
                                                .Select(a => new ChequeStatusDto {
                                                    ChequeStatus = a.ChequeStatus,
                                                    DocId = a.DocId,
                                                    DocUId = a.Doc.UId
                                                })
                                                .ToListAsync();
}
