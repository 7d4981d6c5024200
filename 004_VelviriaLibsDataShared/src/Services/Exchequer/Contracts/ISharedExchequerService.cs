using Velviria.Models.Entities;

namespace Velviria.Libs.Data.Shared.Services.Exchequer.Contracts;

public interface ISharedExchequerService
{
    Task<int> GetLatestReceiveUId();
    Task<ExReceives> InsertReceive(ExReceives receive);
}
