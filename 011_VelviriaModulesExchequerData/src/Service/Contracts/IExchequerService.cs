using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Exchequer.Data.Models.Dtos;

namespace Velviria.Modules.Exchequer.Data.Service.Contracts
{
    public interface IExchequerService
    {
        Task<ExChequeStatuses> AddChequeStatus(ExChequeStatuses newChequeStatus, int accountId, int preAccountId, ExChequeStatuses preStatus = null, List<FloatDocArticles> preFloats = null, bool isFP = false);
        Task<IEnumerable<ExReportDto>> GetReceiveReport(ExFindRequest req);
        Task<IEnumerable<ExBanks>> GetBanks();
        Task<IEnumerable<ChequeDto>> GetCheques(ExFindRequest request = null);
        Task<int> GetLatestBankUId();
        Task<int> GetLatestChequeUId();
        Task<int> GetLatestReceiveUId();
        Task<IEnumerable<ReceiveDto>> GetReceives(ExFindRequest request);
        Task<ReceiveDto> GetReceive(int receiveId);
        Task<ExBanks> InsertBank(ExBanks bank);
        Task<ExReceives> InsertReceive(ExReceives receive);
        Task<ExBanks> UpdateBank(ExBanks preBank);
        Task<ReceiveDto> UpdateReceive(ReceiveDto preReceive, List<ExCheques> removedCheques, List<ExCheques> addedCheques);
        Task RemoveLatestChequeStatus(ExChequeStatuses chequeStatus);
        Task<Dictionary<int, decimal>> GetReceives(ReceiveFindRequest receiveFindRequest);
        Task InsertCheuqe(ExCheques cheque, int fromAccountId, int toAccountId);
        Task<ExCheques> UpdateCheque(ExCheques editedCheque, int fromAccountId, int toAccountId, bool isFP = false);
        Task RemoveCheque(ExCheques cheque);
        Task<IEnumerable<ChequeDto>> GetSimpleCheques();
        Task<IEnumerable<ChequeStatusDto>> GetChequeStatuses(int chequeId);
        Task<IEnumerable<PaymentDto>> GetPayments(ExFindRequest filterRequest);
        Task<PaymentDto> UpdatePayment(PaymentDto prePayment);
        Task<ExPayments> InsertPayment(ExPayments payment);
        Task<int> GetLatestPaymentUId();
        Task RemoveReceive(ExReceives receive);
        Task<IEnumerable<ExChequeStatuses>> GetSimpleChequeStatuses(int chequeId);
        Task<IEnumerable<ExReportDto>> GetPaymentReport(ExFindRequest exFindRequest);
        Task<int> GetLatestPaymentChequeUId();
        Task RemovePayment(ExPayments payment);
        Task OwdatCheque(ChequeDto cheque, DateTime dt);
        Task<List<string>> GetAllChequeNumbers();
        Task<List<ExCheques>> GetCheques(List<int> deletedCheques);
        int GetReceivesCount(Velviria.Models.Dtos.FindRequest filterRequest);
        Task RemoveLatestChequeStatuses(List<int> chequeIds);
        Task<IEnumerable<ChequeDto>> GetCheques(ChequeStatuses status);
        Task<List<ExCheckNotebooks>> GetBankNotebooks(int id);
        Task<List<ChequeDto>> GetCheques(int paymentId);
        Task<bool> CanNotebookDeleted(int id);
        Task RemoveNotebook(ExCheckNotebooks notebook);
        int GetPaymentsCount(ExFindRequest filterRequest);
    }
}
