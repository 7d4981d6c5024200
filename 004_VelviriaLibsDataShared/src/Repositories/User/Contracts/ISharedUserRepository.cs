using Velviria.Models.Entities;

namespace Velviria.Libs.Data.Shared.Repositories.User.Contracts;

public interface ISharedUserRepository
{
    MainRoles InsertRole(MainRoles role);
    MainUsers InsertUser(MainUsers user);
    IEnumerable<MainPermissions> GetPermissions();
    MainRoles UpdateRole(MainRoles role);
    Task<IEnumerable<MainSettings>> InsertSettings(IEnumerable<MainSettings> settings);
    Task<IEnumerable<MainSettings>> UpdateSettings(IEnumerable<MainSettings> settings);
    TrUserCashierSettings InsertUserCashierSetttings(TrUserCashierSettings userCashierSettings);
    TrUserCashierSettings UpdateUserCashierSettings(TrUserCashierSettings userCashierSettings);
    MainUsers UpdateUser(MainUsers user);
    MainSaleMali InsertSaleMali(MainSaleMali saleMali);
    IEnumerable<MainRoles> GetRoles();
    IEnumerable<MainSaleMali> GetSaleMalis();
    IEnumerable<MainUsers> GetUsers();
    Task<IEnumerable<MainProviences>> GetAllProviences();
    Task<IEnumerable<MainSettings>> GetSettings();
    MainSaleMali UpdateSaleMali(MainSaleMali saleMali);
}
