/*
 * Wraps one Entity Framework Core DatabaseContext to read and write users, roles, permissions,
 * settings, cashier settings, sale records and provinces. Every write method adds or updates
 * entities and calls SaveChanges at once, so each call is its own commit and returns the instance
 * it was given. Most reads return the query without running it, so it executes only when the
 * caller enumerates it, while the context is still alive. GetAllProviences and GetSettings load
 * their lists before returning.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.Data.Shared.Repositories.User.Contracts;
using Velviria.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Libs.Data.Shared.Repositories.User
{
    public class SharedUserRepository : ISharedUserRepository
    {
        #region props

        /// <summary>
        /// Shared by every method; its change tracker holds entities added or updated here until
        /// the context is disposed.
        /// </summary>
        private readonly DatabaseContext context;

        #endregion

        #region ctor

        public SharedUserRepository(DatabaseContext context)
        {
            this.context = context;
        }

        #endregion

        #region IMPs
        public MainRoles InsertRole(MainRoles role)
        {
            context.MainRoles.Add(role);
            context.SaveChanges();
            return role;
        }

        public MainUsers InsertUser(MainUsers user)
        {
            context.MainUsers.Add(user);
            context.SaveChanges();
            return user;
        }

        public IEnumerable<MainPermissions> GetPermissions()
        {
            return context.MainPermissions;
        }

        public MainRoles UpdateRole(MainRoles role)
        {
            // The role's existing permission links are deleted and saved first, so after the
            // Update only the links carried on the passed role remain. The two saves are separate,
            // so if the second fails the deletions stay committed.
            var rolePermissions = context.MainRolePermissions.Where(a => a.RoleId == role.Id);
            context.MainRolePermissions.RemoveRange(rolePermissions);
            context.SaveChanges();
            context.MainRoles.Update(role);
            context.SaveChanges();
            return role;
        }

        public async Task<IEnumerable<MainSettings>> InsertSettings(IEnumerable<MainSettings> settings)
        {
            // EF Core fills any store-generated keys on these same instances during the save, so
            // the returned collection carries them.
            await context.MainSettings.AddRangeAsync(settings);
            await context.SaveChangesAsync();
            return settings;
        }

        public async Task<IEnumerable<MainSettings>> UpdateSettings(IEnumerable<MainSettings> settings)
        {
            context.MainSettings.UpdateRange(settings);
            await context.SaveChangesAsync();
            return settings;
        }

        public TrUserCashierSettings InsertUserCashierSetttings(TrUserCashierSettings userCashierSettings)
        {
            context.TrUserCashierSettings.Add(userCashierSettings);
            context.SaveChanges();
            return userCashierSettings;
        }

        public TrUserCashierSettings UpdateUserCashierSettings(TrUserCashierSettings userCashierSettings)
        {
            context.TrUserCashierSettings.Update(userCashierSettings);
            context.SaveChanges();
            return userCashierSettings;
        }

        public MainUsers UpdateUser(MainUsers user)
        {
            context.MainUsers.Update(user);
            context.SaveChanges();
            return user;
        }

        public MainSaleMali InsertSaleMali(MainSaleMali saleMali)
        {
            context.MainSaleMali.Add(saleMali);
            context.SaveChanges();
            return saleMali;
        }

        public IEnumerable<MainRoles> GetRoles()
        {
            return context.MainRoles.Include(a => a.RolePermissions).ThenInclude(a => a.Permission);
        }

        public IEnumerable<MainSaleMali> GetSaleMalis()
        {
            return context.MainSaleMali;
        }

        public IEnumerable<MainUsers> GetUsers()
        {
            // AsSplitQuery sends the role, permission and cashier-setting includes as separate SQL
            // queries, rather than one join that would repeat each user row once per permission.
            return context.MainUsers.Include(a => a.Role).ThenInclude(a => a.RolePermissions).ThenInclude(a => a.Permission).Include(a => a.UserCashierSettings).AsSplitQuery();
        }

        public async Task<IEnumerable<MainProviences>> GetAllProviences()
        {
            // AsNoTracking leaves the provinces and cities untracked, so edits to them are not
            // written by later SaveChanges calls.
            return await context.Set<MainProviences>().Include(a => a.Cities).AsNoTracking().AsSplitQuery().ToListAsync();
        }

        public async Task<IEnumerable<MainSettings>> GetSettings()
        {
            return await context.MainSettings.ToListAsync();
        }

        public MainSaleMali UpdateSaleMali(MainSaleMali saleMali)
        {
            // Attaches saleMali and marks it modified, so a detached instance is written too.
            context.MainSaleMali.Update(saleMali);
            context.SaveChanges();
            return saleMali;
        }

        #endregion
    }
}
