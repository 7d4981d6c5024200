using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Accountant;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Modules.Accountant.Data.Models;

namespace Velviria.Modules.Accountant.Data.Service.Contracts;

public interface IAccountService
{
    Task<ListResponseBase<AccountDto>> GetRawAccountsWithParent(bool withCode = true);
    Task<ListResponseBase<FloatGroupAccounts>> GetFloatGroupAccounts();
    Task<IEnumerable<FloatItemGroupDto>> GetFloatItemGroups();
    Task<ListResponseBase<AccSelectedAccounts>> GetSelectedAccounts();
    Response<IEnumerable<AccSelectedAccounts>> SetSelectedCodings(List<AccSelectedAccounts> selectedAccounts);

    Task<IEnumerable<AccTankhah>> GetTankhahItems();
    Task<int> GetLatestTankhahUId();
    Task<AccTankhah> InsertTankhah(AccTankhah tankhah);
    Task<IEnumerable<TankhahPaymentMethodDto>> GetTankhahPaymentMethods();
    Task<AccTankhahPaymentMethods> InsertTankhahPaymentMethod(AccTankhahPaymentMethods paymentMethod);
    Task RemovePaymentMethod(AccTankhahPaymentMethods paymentMethod);

    Task<ListResponse<AccountDto>> GetReviewAccountsForPLReport(DateTime? from, DateTime? until);
    Task<ListResponseBase<SeasonDto>> GetReviewSeasons();
    Task<ListResponseBase<SeasonDto>> GetReviewMonths();
    Task<IEnumerable<KolLedgerDto>> GetKolLedger(DateTime from, DateTime until);
    Task<IEnumerable<TotalBalanceDto>> GetTotalBalance(int monthIndex, bool hasOpenning, bool hasPL, bool hasClosing);
    Task<IEnumerable<DocDto>> GetDailyReport(DateTime from, DateTime until);
}
