/*
 * Reads and writes payment records and builds a combined expense report, all scoped to the current
 * ConstValues.SaleMali. FindPayments filters ExPayments by person, branch, type, direction, date
 * and description and projects each row to a PaymentDto. FindExpensesAsync totals debit ledger
 * rows per SpecID, attaches level 4 and 5 codes, and then merges matching credit rows into those
 * totals. The add methods number new rows by reading the highest existing UId and counting up from
 * it, then save with a single SaveChangesAsync call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;

using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Dtos;
using Velviria.Models.Enums;

using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Repository.Contracts;


namespace Velviria.Modules.Exchequer.Data.Repository;

public partial class ExchequerRepository : IExchequerRepository
{
    #region ========== Public Methods  ====================================================
    #region ----- Read methods -------------------------------------------------------
    public async Task<IEnumerable<PaymentDto>> FindAllPaymentsAsync(ExFindRequest request)
    {
        List<PaymentDto>? payments = null;
        // FindPayments runs synchronously on a pool thread; when it rejects a zero PersonId, the
        // caller receives null despite the non-null return type.
        await Task.Run(() => payments = FindPayments(request));
        return (IEnumerable<PaymentDto>)payments!;
    }

    public async Task<IEnumerable<ExReportDto>> GetCompoundReportsAsync(ExFindRequest req)
    {
        // Task.Run unwraps the async lambda, so awaiting yields the list itself, or null when
        // validation fails.
        return (await Task.Run(() => FindExpensesAsync(req)))!;
    }

    public async Task<int> GetNewPaymentUIdAsync()
    {
        // Returns the highest UId in the current SaleMali plus one, e.g. 41 gives 42, or 1 when
        // the set is empty.
        return (await context.ExPayments
            .Where(a => a.SaleMaliId == ConstValues.SaleMali.Id)
            .OrderByDescending(a => a.UId)
            .FirstOrDefaultAsync() is ExPayments p) ? p.UId + 1 : 1;
    }
    #endregion ----- Read methods -------------------------------------------------------

    #region ----- Write methods ------------------------------------------------------
    public async Task<int> AddPaymentAsync(ExPayments payment)
    {
        // With no payments yet, uId starts at 1, so the new payment gets UId 2.
        int uId = ((await context.ExPayments
            .Where(a => a.SaleMaliId == ConstValues.SaleMali.Id)
            .OrderByDescending(a => a.UId)
            .FirstOrDefaultAsync()) is ExPayments p) ? p.UId : 1;

        payment.UId = uId + 1;
        payment.State = EntityState.Added;
        context.ExPayments.Add(payment);
        await context.SaveChangesAsync();

        return payment.UId;
    }

    public async Task AddUnitPaymentAsync(ExPayments payment, ExPaymentDetail[] paymentDetails)
    {
        int uId = (await context.ExPayments
            .Where(a => a.SaleMaliId == ConstValues.SaleMali.Id)
            .OrderByDescending(a => a.UId)
            .FirstOrDefaultAsync() is ExPayments p) ? p.UId : 1;

        payment.UId = uId + 1;
        payment.State = EntityState.Added;
        context.ExPayments.Add(payment);

        // Detail UIds are numbered separately from payment UIds; if the highest detail UId is 10,
        // three details get 11, 12 and 13.
        uId = (await context.ExPaymentDetails
            .Where(a => a.SaleMaliId == ConstValues.SaleMali.Id)
            .OrderByDescending(a => a.UId)
            .FirstOrDefaultAsync() is ExPaymentDetail d) ? d.UId : 1;

        foreach (var pd in paymentDetails)
        {
            pd.UId = ++uId;
            pd.State = EntityState.Added;
            context.ExPaymentDetails.Add(pd);
        }

        // The payment and all its details are written in this one save.
        await context.SaveChangesAsync();
    }
    #endregion ----- Write methods ------------------------------------------------------
    #endregion ========== Public Methods  ====================================================

    #region ========== Private Methods  ===================================================
    private List<PaymentDto>? FindPayments(ExFindRequest req)
    {
        // A zero PersonId is logged and yields null rather than an empty list.
        if (req.PersonId == 0) { Tools.LogError("Invalid Parameter 'Person Id'", 752); return null; }
        // A zero BranchId means the current branch, while Branches.All turns the branch filter
        // off.
        if (req.BranchId == 0) req.BranchId = ConstValues.SaleMali.BranchId;

        var q = context.ExPayments.Where(a => a.SaleMaliId == ConstValues.SaleMali.Id && a.PersonId == req.PersonId);
        if (req.BranchId != Branches.All) q = q.Where(a => a.BranchId == req.BranchId);
        if (!req.IncludeAuxiliaryFaktor) q = q.Where(a => a.FaktorType == FaktorTypes.Main);
        // IsReceive keeps payments whose Debtor equals Cost; otherwise it keeps those whose
        // Creditor equals Cost.
        if(req.IsReceive) q = q.Where(a => a.Debtor == Cost);
        else q = q.Where(a => a.Creditor == Cost);

        // Both date bounds are inclusive and compare the text of the formatted values.
        if (req.FromDate != null)
        {
            var d1 = $"{req.FromDate}";
            q = q.Where(a => $"{a.MDate}".CompareTo(d1) >= 0);
        }

        if (req.ToDate != null)
        {
            var d1 = $"{req.ToDate}";
            q = q.Where(a => $"{a.MDate}".CompareTo(d1) <= 0);
        }

        if (!string.IsNullOrEmpty(req.Description))
        {
            var d = req.Description;
            // Plain substring match on the description.
            q = q.Where(a => a.Description!.Contains(d));
        }

        // PersonName stays null when the payment has no linked person.
        var q2 = q.Select(a => new PaymentDto()
        {
            MId = a.MId,
            UId = a.UId,
            BranchId = a.BranchId,
            BranchName = a.Branch!.Name,

            MDate = a.MDate,
            HDate = a.HDate,
            Description = a.Description,
            Creditor = a.Creditor,
            Debtor = a.Debtor,

            PersonId = a.PersonId,
            PersonName = (a.Person == null) ? null : a.Person.Name,
            FaktorType = a.FaktorType,
            CreatedBy = a.CreatedBy,
            CreatedAt = a.CreatedAt,
            ModifiedBy = a.ModifiedBy,
            ModifiedAt = a.ModifiedAt
        });

        // The query runs here, synchronously.
        return q2.ToList();
    }

    private async Task<List<ExReportDto>?> FindExpensesAsync(ExFindRequest req)
    {
        // A report needs an account and an end date; FromDate may be null, which formats as "" and
        // leaves no lower bound.
        if (req.PersonId == 0) { Tools.LogError("Invalid Parameter 'Account Id'", 752); return null; }
        if (req.ToDate == null) { Tools.LogError("Invalid Parameter 'ToDate'", 752); return null; }

        // Only debit-side rows (Creditor zero) on the GLAccID account within the dates are read.
        var query = context.LedGLTr.Where(a =>
            a.SaleMaliId == ConstValues.SaleMali.Id &&
            a.GMDate.CompareTo($"{req.FromDate}") >= 0 &&
            a.GMDate.CompareTo($"{req.ToDate}") <= 0 &&
            a.GLAccID == GLAccID &&
            a.Creditor == 0
        );

        // Groups rows by SpecID and keeps groups whose debit total is positive; header fields come
        // from the group's first row. For example, rows of 100 and 50 give an Amount of 150. The
        // array ends the database query, so the joins below run in memory.
        var debitGroups = await query.GroupBy(b => b.SpecID).Where(a => a.Sum(b => b.Debtor) > 0).Select(a => new
        {
            SpecID = $"{a.Key}",
            a.First().GMDate,
            a.First().HDate,
            a.First().Description,
            NSpecCodesId = a.First().SpecCodesLevel5Id,
            a.First().SpecCodesLevel5,
            a.First().NSpecCodesLevel5,
            Amount = a.Sum(b => b.Debtor),
        }).ToArrayAsync();

        // Loads the current year's new level 5 codes; groups with no matching code are dropped by
        // the inner join below.
        var newSpecCodes = await context.NewSpecCodesLevel5
            .Where(a => a.SaleMaliYearId == ConstValues.CurrentsaleMaliYearId).ToArrayAsync();

        // Left join: when no level 5 code matches, a is null, and the values read from it below
        // fall back to defaults.
        var list = (from v in debitGroups
                    join na in newSpecCodes on v.NSpecCodesId equals na.Id
                    join a in context.SpecCodesLevel5.Where(a => a.SaleMaliYearId == ConstValues.CurrentsaleMaliYearId)
                        on na.SpecCodesLevel5!.Id equals a.Id into temp
                    from a in temp.DefaultIfEmpty()
                    where acc.SpecCodesLevel5ID == null || a?.SpecCodesLevel5ID == acc.SpecCodesLevel5ID
                    select new ExReportDto()
                    {
                        // The Id pattern "{level5 code}_{new code}" is what the prefix match
                        // further down relies on, and Show_Level5 pads the new code to two digits,
                        // e.g. 12 and 3 give "12-03", which sets the sort order.
                        Id = $"{a?.SpecCodesLevel5ID}_{na.Id}",
                        Kol = a == null ? default : a.Id,
                        Moein = na.SpecCodesLevel4!.Id,
                        Desc_Moein = na.SpecCodesLevel4.Name,
                        Show_Level5 = $"{a?.Id}-{na.Id:00}",
                        Desc_Kol = a?.Name ?? string.Empty,
                        HMDate = Tools.IsMasked(v.HDate, req.MaskArgs),
                        Description = v.Description,

                        Debtor = v.Amount,
                        IsExpense = true
                    }).OrderBy(a => a.Show_Level5);
        // Enumerating here also reads the year's SpecCodesLevel5 rows into memory for the join.
        var expenses = list.ToList();

        // The second pass reads credit rows posted to acc's level 5 code from any account other
        // than GLAccID.
        query = context.LedGLTr.Where(a =>
            a.SaleMaliId == ConstValues.SaleMali.Id &&
            a.GMDate.CompareTo($"{req.FromDate}") >= 0 &&
            a.GMDate.CompareTo($"{req.ToDate}") <= 0 &&
            a.SpecCodesLevel5Id == acc.Id &&
            a.Creditor > 0 &&
            a.GLAccID != GLAccID
        );

        // Rows are sorted by date in the database and then projected in memory; their Id is
        // "{level5 id}_{SpecID}".
        List<ExReportDto> list2 = (await query.OrderBy(a => a.GMDate).ToArrayAsync()).Select(a => new ExReportDto()
        {
            Id = $"{a.SpecCodesLevel5Id}_{a.SpecID}",
            Kol = a.SpecCodesLevel5!.Id,
            Moein = a.SpecCodesLevel4!.Id,
            Desc_Moein = a.SpecCodesLevel4.Name,
            Show_Level5 = $"{a.KolNo}-{a.NSpecCodesLevel5?.Id:00}",
            Desc_Kol = a.SpecCodesLevel5.Name,
            HMDate = Tools.IsMasked(a.HDate, req.MaskArgs),
            Description = a.Description,

            Creditor = a.Creditor,
        }).ToList();

        // Iterates a copy so that matched rows can be removed from list2 during the loop.
        foreach (var fr in list2.ToList())
        {
            // Drops the last three characters of the Id, e.g. "15_1234" becomes "15_1", and takes
            // the first expense whose Id starts with that prefix.
            var frId = fr.Id[..^3];
            var fr1 = expenses.Find(a => a.Id.StartsWith(frId));
            if (fr1 is not null)
            {
                // A matched credit row leaves list2 and is folded into the expense, which keeps
                // its old name in Desc_Kol2.
                list2.Remove(fr);
                fr.Name = fr1.Desc_Kol2 = (string)fr1.Desc_Kol.Clone();

                fr1.Desc_Kol = fr.Desc_Kol;
                // The expense now shows the credit amount as its debit and no credit.
                fr1.Debtor = fr.Creditor;
                fr1.Creditor = 0;
            }
        }
        // Expenses come first, followed by the credit rows that matched no expense.
        return expenses.Concat(list2).ToList();
    }
    #endregion ========== Private Methods  ===================================================
}
