/*
 * Reads exchequer payment and cheque data through an Entity Framework Core context. Four methods
 * return the next identifier as one past the highest stored value. One method fetches the newest
 * status of each requested cheque, and another finds the pay article that references a cheque. The
 * two listing methods each build a joined query projected into a DTO and narrow it with one
 * optional filter for each non-null field of the same request type. Each listing query runs only
 * at its final ToListAsync, and no method here writes data.
 */
using Velviria.Libs.Data;
using Velviria.Libs.Data.Extensions;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Repository.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Modules.Exchequer.Data.Repository
{
    public partial class ExchequerRepository : IExchequerRepository
    {
        /// <summary>
        /// This is the only data source for every query in this part of the class.
        /// </summary>
        private readonly DatabaseContext context;

        /// <summary>
        /// Returns the newest status row for each requested cheque. It keeps status rows whose
        /// ChequeId is in the list, groups them by cheque and takes the row with the highest Row
        /// value from each group. A cheque with no status rows produces no entry, so an empty id
        /// list returns an empty list. For example, cheque 7 with rows numbered 1, 2 and 3 yields
        /// only its row 3.
        /// </summary>
        public async Task<List<ExChequeStatuses?>> GetLatestChequesStatuses(List<int> chequeIds)
        {
            return await context.Set<ExChequeStatuses>()
                .Where(a => chequeIds.Contains(a.ChequeId))
                .GroupBy(a => a.ChequeId)
                .Select(a => a.OrderByDescending(x => x.Row).FirstOrDefault())
                .ToListAsync();
        }

        /// <summary>
        /// The next transaction identifier is read from TransUId on cheques, not from a status
        /// table.
        /// </summary>
        public async Task<int> GetLatestChequeUId()
        {
            var uid = await context.Set<ExCheques>()
                .Select(a => a.TransUId)
                .OrderByDescending(x => x)
                .FirstOrDefaultAsync();

            // FirstOrDefaultAsync gives 0 on an empty table, so the first identifier is 1. If the
            // highest stored value is 41, this returns 42.
            return uid + 1;
        }

        /// <summary>
        /// Follows the same max-plus-one rule as above, using ExchequerUId on cheque status rows.
        /// </summary>
        public async Task<int> GetLatestExchequerUId()
        {
            var uid = await context.Set<ExChequeStatuses>()
                .Select(a => a.ExchequerUId)
                .OrderByDescending(x => x)
                .FirstOrDefaultAsync();

            return uid + 1;
        }

        /// <summary>
        /// Follows the same rule, using ExchequerUId on payment-cheque status rows.
        /// </summary>
        public async Task<int> GetLatestPaymentChequeUId()
        {
            var uid = await context.ExPaymentChequeStatuses
                .Select(a => a.ExchequerUId)
                .OrderByDescending(x => x)
                .FirstOrDefaultAsync();

            return uid + 1;
        }

        /// <summary>
        /// Follows the same rule, using ExchequerUId on payment status rows.
        /// </summary>
        public async Task<int> GetLatestPaymentUId()
        {
            var uid = await context.ExPaymentStatuses
                .Select(a => a.ExchequerUId)
                .OrderByDescending(x => x)
                .FirstOrDefaultAsync();

            return uid + 1;
        }

        /// <summary>
        /// Returns null when no article of type Pay carries this cheque id. Receive articles for
        /// the same cheque are ignored.
        /// </summary>
        public async Task<ExPaymentArticles?> GetPaymentArticleContainsCheque(int chequeId)
        {
            return await context.ExPaymentArticles
                .Where(a => a.ChequeId == chequeId && a.PaymentType == PaymentType.Pay)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Builds the payment report by pairing lines that share an ExchequerUId. Each Receive
        /// article is paired with each Pay article of the same exchequer, and each pair is matched
        /// with every status row of that exchequer. For example, one Receive line, two Pay lines
        /// and one status row give two report rows. Amount comes from the Pay line, while
        /// FinalAmount comes from the status row.
        /// </summary>
        public async Task<IEnumerable<ExReportDto>> GetPaymentReport(ExFindRequest req)
        {
            var query =
                from e1 in context.ExPaymentArticles
                join e2 in context.ExPaymentArticles on e1.ExchequerUId equals e2.ExchequerUId
                join e3 in context.ExPaymentStatuses on e1.ExchequerUId equals e3.ExchequerUId
                where e1.PaymentType == PaymentType.Receive && e2.PaymentType == PaymentType.Pay
                select new ExReportDto()
                {
                    // Because the where clause keeps only Receive lines as e1, the condition below
                    // always takes its first branch.
                    PaymentNo = e3.DocNo,
                    PaymentDate = e3.ExchequerDate,
                    PaymentType = e1.PaymentType == PaymentType.Receive
                        ? e2.PaymentType.DisplayNameFa()
                        : e1.PaymentType.DisplayNameFa(),
                    AccountName = e2.AccountName,
                    PaymentNotes = e3.Tozihat,
                    Description = e2.NOTES,
                    ReceiverCode = string.Empty,
                    ReceiverName = e3.ExchequerOwner,
                    Token = string.Empty,
                    TokenNo = e3.DocNo.ToString(),
                    TokenType = e2.FromBankReference,
                    FinalAmount = e3.Amount,
                    Amount = e2.Amount,
                    Bill = string.Empty,
                    BillAmount = 0,
                    BillDate = null,
                    BillDescription = null
                };

            // Date bounds compare only the date part and are inclusive. A to-bound that carries a
            // time of day therefore still admits rows from later that same day.
            if (req.PaymentFromDate is not null)
            {
                query = query.Where(a => a.PaymentDate.Date >= ((DateTime)req.PaymentFromDate).Date);
            }

            if (req.PaymentToDate is not null)
            {
                query = query.Where(a => a.PaymentDate.Date <= ((DateTime)req.PaymentToDate).Date);
            }

            if (req.PaymentType is not null)
            {
                // Every row carries the label of a Pay line, so the filter keeps all rows or none.
                query = query.Where(a => req.PaymentType == PaymentType.Pay);
            }

            // Every supplied filter is chained onto the query, so a row must satisfy all of them
            // at once.
            if (req.AccountName is not null)
            {
                query = query.Where(a => a.AccountName.Contains(req.AccountName));
            }

            if (req.PaymentNotes is not null)
            {
                query = query.Where(a => a.PaymentNotes!.Contains(req.PaymentNotes));
            }

            if (req.Description is not null)
            {
                query = query.Where(a => a.Description!.Contains(req.Description));
            }

            if (req.ReceiverName is not null)
            {
                query = query.Where(a => a.ReceiverName!.Contains(req.ReceiverName));
            }

            if (req.Token is not null)
            {
                query = query.Where(a => a.Token!.Contains(req.Token));
            }

            if (req.TokenNo is not null)
            {
                query = query.Where(a => a.TokenNo!.Contains(req.TokenNo));
            }

            if (req.TokenType is not null)
            {
                query = query.Where(a => a.TokenType!.Contains(req.TokenType));
            }

            // BillDate is projected as null in this report, so these bounds compare against the
            // null value.
            if (req.BillFromDate is not null)
            {
                query = query.Where(a => a.BillDate!.Value.Date >= ((DateTime)req.BillFromDate).Date);
            }

            if (req.BillToDate is not null)
            {
                query = query.Where(a => a.BillDate!.Value.Date <= ((DateTime)req.BillToDate).Date);
            }

            if (req.BillNo is not null)
            {
                query = query.Where(a => a.Bill!.Contains(req.BillNo));
            }

            if (req.BillDescription is not null)
            {
                query = query.Where(a => a.Bill!.Contains(req.BillDescription));
            }

            // The composed query is sent to the database here as a single statement.
            return await query.ToListAsync();
        }

        /// <summary>
        /// Lists Pay articles, each joined with every status row of its exchequer, giving one row
        /// per article and status pair. Unlike the report, FinalAmount comes from APAmount, and the
        /// row also carries the status, the made-payment fields, the account code and the line
        /// number.
        /// </summary>
        public async Task<IEnumerable<PaymentDto>> GetPayments(ExFindRequest request)
        {
            var query =
                from e in context.ExPaymentArticles
                join e2 in context.ExPaymentStatuses on e.ExchequerUId equals e2.ExchequerUId
                where e.PaymentType == PaymentType.Pay
                select new PaymentDto
                {
                    PaymentNo = e2.DocNo,
                    PaymentStatus = e2.OpStatus,
                    PaymentType = e.PaymentType,
                    AccountCode = e.AccountCode,
                    AccountName = e.AccountName,
                    Row = e.RowInLine,
                    MadePaymentStatus = e2.MadePayment,
                    MadePaymentId = e2.MadePaymentId,
                    Amount = e.Amount,
                    FinalAmount = e2.APAmount,
                    PaymentDate = e2.ExchequerDate,
                    PaymentNotes = e2.Tozihat,
                    ReceiverCode = string.Empty,
                    ReceiverName = e2.ExchequerOwner,
                    Description = e.NOTES,
                    Token = string.Empty,
                    TokenType = e.FromBankReference,
                    TokenNo = e2.DocNo.ToString(),
                    Bill = string.Empty,
                    BillDate = null,
                    BillAmount = 0
                };

            if (request.PaymentFromDate is not null)
            {
                query = query.Where(a => a.PaymentDate.Date >= ((DateTime)request.PaymentFromDate).Date);
            }

            if (request.PaymentToDate is not null)
            {
                query = query.Where(a => a.PaymentDate.Date <= ((DateTime)request.PaymentToDate).Date);
            }

            // Every row here has the type Pay, so any other requested type yields an empty result.
            if (request.PaymentType is not null)
            {
                query = query.Where(a => a.PaymentType == request.PaymentType);
            }

            if (request.AccountName is not null)
            {
                query = query.Where(a => a.AccountName.Contains(request.AccountName));
            }

            if (request.PaymentNotes is not null)
            {
                query = query.Where(a => a.PaymentNotes!.Contains(request.PaymentNotes));
            }

            if (request.Description is not null)
            {
                query = query.Where(a => a.Description!.Contains(request.Description));
            }

            if (request.ReceiverName is not null)
            {
                query = query.Where(a => a.ReceiverName!.Contains(request.ReceiverName));
            }

            if (request.Token is not null)
            {
                query = query.Where(a => a.Token!.Contains(request.Token));
            }

            if (request.TokenNo is not null)
            {
                query = query.Where(a => a.TokenNo!.Contains(request.TokenNo));
            }

            if (request.TokenType is not null)
            {
                query = query.Where(a => a.TokenType!.Contains(request.TokenType));
            }

            // BillDate, Bill and Token are projected as null or empty here, so these filters are
            // tested against those fixed values.
            if (request.BillFromDate is not null)
            {
                query = query.Where(a => a.BillDate!.Value.Date >= ((DateTime)request.BillFromDate).Date);
            }

            if (request.BillToDate is not null)
            {
                query = query.Where(a => a.BillDate!.Value.Date <= ((DateTime)request.BillToDate).Date);
            }

            if (request.BillNo is not null)
            {
                query = query.Where(a => a.Bill!.Contains(request.BillNo));
            }

            if (request.BillDescription is not null)
            {
                query = query.Where(a => a.Bill!.Contains(request.BillDescription));
            }

            return await query.ToListAsync();
        }
    }
}
