using Velviria.Models.Entities;

namespace Velviria.Libs.Data.Shared.Repositories.Exchequer.Contracts;

public interface ISharedExchequerRepository
{
    Task AddChequeStatuses(List<ExChequeStatuses> chequeStatuses);
    Task<ExReceives> InsertReceive(ExReceives receive);
    Task<int> GetLatestExchequerUId();
}
