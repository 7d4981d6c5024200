using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Query;
using Velviria.Models.Base;
using Velviria.Projects.Argon.Data.Models.General;

namespace Velviria.Projects.Argon.Data.Repository.Contracts;

public interface IGenericRepository<T> where T : EntityDef
{
    Task Add(T payload);
    Task<bool> AllExists(int[] ids);
    Task<bool> Any(Expression<Func<T, bool>> condition);
    Task<int> Count<TDto>(IQueryable<TDto> values);
    void Detach(T payload);
    Task<T> Find(int entityId);
    Task<TDto> Find<TDto>(int entityId, bool noTracking = false);
    Task<T> FirstOrDefault(Expression<Func<T, bool>> condition);
    Task<T> Get(Expression<Func<T, bool>> condition, Func<IQueryable<T>, IIncludableQueryable<T, object>> include = null);
    Task<List<TDto>> GetCustomList<TDto>(IQueryable<TDto> values);
    Task<List<TDto>> GetList<TDto>(Expression<Func<T, bool>> condition);
    Task<List<T>> GetList(Expression<Func<T, bool>> condition);
    Task<List<TDto>> GetList<TDto>(Func<IQueryable<T>, IOrderedQueryable<T>> orderBy = null, bool asNoTracking = false);
    Task<PaginatedList<T>> GetPaginatedAsync(int pageIndex, int pageSize);
    Task<PaginatedList<T>> GetPaginatedAsync(Expression<Func<T, bool>> condition, int pageIndex, int pageSize);
    Task<PaginatedList<TDto>> GetPaginatedAsync<TDto>(Expression<Func<T, bool>> condition, int pageIndex, int pageSize);
    Task<PaginatedList<TDto>> GetPaginatedAsync<TDto>(IQueryable<T> values, int pageIndex, int pageSize);
    Task<PaginatedList<TDto>> GetPaginatedAsync<TDto>(int pageIndex, int pageSize, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy = null, bool asNoTracking = false);
    Task<bool> IsExists(int id);
    void Remove(T payload);
    void RemoveRange(IEnumerable<T> payloads);
    Task SaveChanges();
    void Update(T payload);
}
