using Microsoft.EntityFrameworkCore.Storage;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Exchequer.Data.Models.Dtos;

namespace Velviria.Modules.Exchequer.Data.Repository.Contracts
{
    public interface IExchequerRepository
    {
        Task<ExChequeStatuses> AddChequeStatus(ExChequeStatuses newChequeStatus);
        Task AddChequeStatuses(List<ExChequeStatuses> chequeStatuses);
        Task<bool> CanNotebookDeleted(int id);
        Task<List<string>> GetAllChequeNumbers();
        Task<List<ExCheckNotebooks>> GetBankNotebooks(int bankId);
        Task<IEnumerable<ExBanks>> GetBanks();
        Task<List<ExCheques>> GetChecks(int paymentId);
        Task<IEnumerable<ChequeDto>> GetCheques(ExFindRequest request = null);
        Task<List<ExCheques>> GetCheques(List<int> deletedCheques);
        Task<IEnumerable<ChequeDto>> GetCheques(ChequeStatuses status);
        Task<IEnumerable<ChequeStatusDto>> GetChequeStatuses(int chequeId);
        Task<int> GetLatestBankUId();
        Task<int> GetLatestChequeUId();
        Task<int> GetLatestExchequerUId();
        Task<int> GetLatestPaymentChequeUId();
        Task<int> GetLatestPaymentUId();
        Task<List<ExChequeStatuses>> GetLatestChequesStatuses(List<int> chequeIds);
        Task<ExPaymentArticles> GetPaymentArticleContainsCheque(int chequeId);
        Task<ReceiveDto> GetReceive(int receiveId);
        Task<IEnumerable<ReceiveDto>> GetReceives(ExFindRequest request);
        Task<Dictionary<int, decimal>> GetReceives(ReceiveFindRequest receiveFindRequest);
        Task<Dictionary<int, decimal>> FindReceiveByFilter(ReceiveFindRequest receiveFindRequest);
        int GetReceivesCount(Velviria.Models.Dtos.FindRequest request);
        Task<IEnumerable<PaymentDto>> GetPayments(ExFindRequest request);
        int GetPaymentsCount(ExFindRequest request);
        Task<IEnumerable<ExReportDto>> GetReceiveReport(ExFindRequest req);
        Task<IEnumerable<ExReportDto>> GetPaymentReport(ExFindRequest req);
        Task<IEnumerable<ChequeDto>> GetSimpleCheques();
        Task<IEnumerable<ExChequeStatuses>> GetSimpleChequeStatuses(int chequeId);
        Task<ExBanks> InsertBank(ExBanks bank);
        Task<ExCheques> InsertCheque(ExCheques cheque);
        Task<ExPayments> InsertPayment(ExPayments payment);
        Task<ExReceives> InsertReceive(ExReceives receive);
        Task RemoveCheque(ExCheques cheque);
        Task RemoveChequesStatuses(List<ExChequeStatuses> statuses);
        Task RemoveChequeStatus(ExChequeStatuses chequeStatus);
        Task RemoveNotebook(ExCheckNotebooks notebook);
        Task RemoveReceive(ExReceives receive);
        Task<ExBanks> UpdateBank(ExBanks preBank);
        Task<ExCheques> UpdateCheque(ExCheques editedCheque);
        Task<PaymentDto> UpdatePayment(ExPayments payment);
        Task<ReceiveDto> UpdateReceive(ReceiveDto preReceive);
        Task<IDbContextTransaction> BeginTransaction();
        Task CommitTransaction();
        Task RollbackTransaction();
    }
}
