using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;

namespace Velviria.Libs.Data.Shared.Services.User.Contracts;

public interface ISharedUserService
{
    Task<IEnumerable<MainUsers>> GetUsers();
    MainUsers InsertUser(MainUsers user);
    MainUsers UpdateUser(MainUsers user);
    IEnumerable<MainRoles> GetRoles();
    MainRoles InsertRole(MainRoles role);
    MainRoles UpdateRole(MainRoles role);
    IEnumerable<PermissionDto> GetPermissions();
    TrUserCashierSettings UpdateUserCashierSettings(TrUserCashierSettings userCashierSettings);
    Task<IEnumerable<MainSaleMali>> GetSaleMalis();
    Response<MainSaleMali> InsertSaleMali(MainSaleMali saleMali);
    Response<MainSaleMali> UpdateSaleMali(MainSaleMali saleMali);
    Task<IEnumerable<MainSettings>> GetSettings();
    Task<IEnumerable<MainSettings>> UpdateSettings(IEnumerable<MainSettings> settings);
    Task<IEnumerable<MainProviences>> GetAllProviences();
}
