using Velviria.Models.Dtos.Common.Response;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.Enums;

namespace Velviria.Projects.Argon.Data.Services.Contracts;

public interface IArgonService
{
    Task<Response<ArgonTransactionData>> GetInvoice(Guid guid, DateTime date);
    Task<Response<List<ArgonTransactionData>>> GetReceives(DateTime date);
    Task<Response<List<ArgonTransactionData>>> GetPayments(DateTime date);
    Task<Response<ArgonTransactionData>> GetTransaction(Guid guid, TxTypes txType);
    Task<Response<List<InvoiceDto>>> GetInvoices(DateTime from, DateTime until, InvoiceTypes invoiceType);
    Task<Response<List<DepositDto>>> GetDeposits(DateTime from, DateTime until);
    Task<Response<List<DepositDto>>> GetWithdraws(DateTime from, DateTime until);
    Task<Response<List<LogDto>>> GetLogFileNames(int take, int skip);
    Task<Response<List<string>>> GetLogContent(string fileName);
    Task<List<ArgCollectiveModel>> GetCollectiveReport(DateTime fromDate, DateTime toDate);
}
