using Velviria.Models.Entities;

namespace Velviria.Libs.Data.Shared.Repositories.Module.Contracts;

public interface IModuleRepository
{
    MainModules AddModule(MainModules module, IEnumerable<MainModuleMenus> menus);
    IEnumerable<MainModuleMenus> GetMenus();
    IEnumerable<MainModules> GetModules();
    bool IsModuleExists(string name);
}
