/*
 * Reads modules and their menus from the database context and checks whether a module name is
 * already taken. A private helper writes a module id into every menu of a menu tree.
 */
using Velviria.Libs.Data.Shared.Repositories.Module.Contracts;
using Velviria.Models.Entities;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace Velviria.Libs.Data.Shared.Repositories.Module;

public class ModuleRepository : IModuleRepository
{
    private readonly DatabaseContext context;
    public ModuleRepository(DatabaseContext context)
    {
        this.context = context;
    }

    public MainModules AddModule(MainModules module, IEnumerable<MainModuleMenus> menus)
    {
        return null;
    }

    private IEnumerable<MainModuleMenus> updateMenuModuleIds(IEnumerable<MainModuleMenus> menus, int moduleId)
    {
        // Sets ModuleId on each menu and, by recursion, on all its Children in place; the returned
        // list holds only the top-level menus.
        List<MainModuleMenus> updatedMenus = new();
        foreach (var menu in menus)
        {
            if (menu.Children != null && menu.Children.Count > 0)
            {
                updateMenuModuleIds(menu.Children, moduleId);
            }
            menu.ModuleId = moduleId;
            updatedMenus.Add(menu);
        }
        return updatedMenus;
    }

    public IEnumerable<MainModuleMenus> GetMenus()
    {
        // Loads one level of Children per menu, and the query is still deferred, so it runs each
        // time the result is enumerated.
        return context.MainModuleMenus.Include(a => a.Children);
    }

    public IEnumerable<MainModules> GetModules()
    {
        return context.MainModules;
    }

    public bool IsModuleExists(string name)
    {
        // Exact name match, run in the database as an existence check.
        return context.MainModules.Any(a => a.Name == name);
    }
}
