/*
 * Wraps one Entity Framework set of T behind a repository, reading entities directly or projecting
 * them to TDto through Mapster's ProjectToType with the injected mapper's config. Add, Update,
 * Remove, RemoveRange and Detach only change what the context tracks, and SaveChanges writes them
 * in one call. The query field starts as the whole set. The parameterless GetList<TDto> and
 * GetPaginatedAsync<TDto> overloads reassign it, so a later call on the same instance builds on
 * the ordering and tracking options of earlier calls.
 */
using Velviria.Libs.Data;
using Velviria.Models.Base;
using Velviria.Projects.Argon.Data.Models.General;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Mapster;
using MapsterMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velviria.Projects.Argon.Data.Repository
{
    public class GenericRepository<T> : IGenericRepository<T> where T : EntityDef
    {
        private readonly DatabaseContext context;
        private readonly IMapper mapper;
        private readonly DbSet<T> entities;
        /// <summary>
        /// Reassigned by the ordering overloads below rather than rebuilt per call, so it carries
        /// their changes for the life of this repository.
        /// </summary>
        private IQueryable<T> query;
        public GenericRepository(DatabaseContext context, IMapper mapper)
        {
            this.context = context;
            this.mapper = mapper;
            this.entities = context.Set<T>();
            this.query = entities;
        }

        /// <summary>
        /// The entity is only tracked as Added here; it reaches the database when SaveChanges runs.
        /// </summary>
        public async Task Add(T payload)
        {
            await entities.AddAsync(payload);
        }

        /// <summary>
        /// Compares the count of matching rows with the array length, so an empty array gives true.
        /// Duplicate ids give false: for ids {4, 4} with row 4 present, the count is 1 and the
        /// length is 2.
        /// </summary>
        public async Task<bool> AllExists(int[] ids)
        {
            return await entities.CountAsync(a => ids.Contains(a.Id)) == ids.Length;
        }

        public async Task<bool> Any(Expression<Func<T, bool>> condition)
        {
            return await entities.AnyAsync(condition);
        }

        public async Task<int> Count<TDto>(IQueryable<TDto> values)
        {
            return await values.CountAsync();
        }

        /// <summary>
        /// A detached entity is no longer tracked, so SaveChanges ignores any later edits to it.
        /// </summary>
        public void Detach(T payload)
        {
            context.Entry(payload).State = EntityState.Detached;
        }

        /// <summary>
        /// FindAsync looks in the context's tracked entities before querying, and gives null when
        /// no row has the key.
        /// </summary>
        public async Task<T> Find(int entityId)
        {
            return await entities.FindAsync(entityId);
        }
        /// <summary>
        /// Mapster translates the projection into the SQL select, so only TDto's mapped columns are
        /// read. A missing id gives default(TDto).
        /// </summary>
        public async Task<TDto> Find<TDto>(int entityId, bool noTracking = false)
        {
            // The no-tracking branch also uses split queries, so projected collections load in
            // separate SQL statements.
            if (noTracking)
            {
                return await entities
                .AsNoTracking()
                .AsSplitQuery()
                .Where(a => a.Id.Equals(entityId))
                .ProjectToType<TDto>(mapper.Config)
                .FirstOrDefaultAsync();
            }
            return await entities
                .Where(a => a.Id.Equals(entityId))
                .ProjectToType<TDto>(mapper.Config)
                .FirstOrDefaultAsync();
        }

        public async Task<T> FirstOrDefault(Expression<Func<T, bool>> condition)
        {
            return await entities.FirstOrDefaultAsync(condition);
        }

        /// <summary>
        /// The include callback runs before the condition, so the related data it names loads with
        /// the first match.
        /// </summary>
        public async Task<T> Get(Expression<Func<T, bool>> condition, Func<IQueryable<T>, Microsoft.EntityFrameworkCore.Query.IIncludableQueryable<T, object>> include = null)
        {
            var queryable = entities.AsQueryable();
            if (include != null)
            {
                queryable = include(queryable);
            }
            return (await queryable.FirstOrDefaultAsync(condition));
        }

        public async Task<List<TDto>> GetCustomList<TDto>(IQueryable<TDto> values)
        {
            return await values.ToListAsync();
        }

        public async Task<List<TDto>> GetList<TDto>(Expression<Func<T, bool>> condition)
        {
            return await entities
                .Where(condition)
                .ProjectToType<TDto>(mapper.Config)
                .ToListAsync();
        }

        public async Task<List<T>> GetList(Expression<Func<T, bool>> condition)
        {
            return await entities.Where(condition).ToListAsync();
        }

        /// <summary>
        /// With no orderBy, rows sort newest first by CreatedAt. Both the default order and any
        /// caller order are written back to the shared query field.
        /// </summary>
        public async Task<List<TDto>> GetList<TDto>(Func<IQueryable<T>, IOrderedQueryable<T>> orderBy = null, bool asNoTracking = false)
        {
            if (orderBy == null)
            {
                query = query.OrderByDescending(x => x.CreatedAt);
            }
            else
            {
                query = orderBy(query);
            }
            if (asNoTracking)
            {
                query = query.AsNoTracking().AsSplitQuery();
            }
            return await query
                 .ProjectToType<TDto>(null)
                 .ToListAsync();
        }

        /// <summary>
        /// The unfiltered and filtered overloads read untracked rows, so changing the returned
        /// entities and saving does nothing unless they are attached again.
        /// </summary>
        public async Task<PaginatedList<T>> GetPaginatedAsync(int pageIndex, int pageSize)
        {
            return await PaginatedList<T>.CreateAsync(entities.AsNoTracking(), pageIndex, pageSize);
        }
        public async Task<PaginatedList<T>> GetPaginatedAsync(Expression<Func<T, bool>> condition, int pageIndex, int pageSize)
        {
            return await PaginatedList<T>.CreateAsync(entities.Where(condition).AsNoTracking(), pageIndex, pageSize);
        }

        public async Task<PaginatedList<TDto>> GetPaginatedAsync<TDto>(Expression<Func<T, bool>> condition, int pageIndex, int pageSize)
        {
            return await PaginatedList<TDto>.CreateAsync(entities.Where(condition).AsNoTracking().ProjectToType<TDto>(mapper.Config), pageIndex, pageSize);
        }
        /// <summary>
        /// The caller's query is projected as given, so its own filter, order and tracking apply
        /// unchanged.
        /// </summary>
        public async Task<PaginatedList<TDto>> GetPaginatedAsync<TDto>(IQueryable<T> values, int pageIndex, int pageSize)
        {
            return await PaginatedList<TDto>.CreateAsync(values.ProjectToType<TDto>(mapper.Config), pageIndex, pageSize);
        }

        /// <summary>
        /// Ordering and tracking are handled as in the parameterless GetList&lt;TDto&gt; above, and
        /// the shared query is paged after projection.
        /// </summary>
        public async Task<PaginatedList<TDto>> GetPaginatedAsync<TDto>(int pageIndex, int pageSize, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy = null, bool asNoTracking = false)
        {
            if (orderBy == null)
            {
                query = query.OrderByDescending(x => x.CreatedAt);
            }
            else
            {
                query = orderBy(query);
            }
            if (asNoTracking)
            {
                query = query.AsNoTracking().AsSplitQuery();
            }
            return await PaginatedList<TDto>.CreateAsync(query.ProjectToType<TDto>(mapper.Config), pageIndex, pageSize);
        }

        public async Task<bool> IsExists(int id)
        {
            return await entities.AnyAsync(a => a.Id.Equals(id));
        }

        public void Remove(T payload)
        {
            entities.Remove(payload);
        }

        public void RemoveRange(IEnumerable<T> payloads)
        {
            entities.RemoveRange(payloads);
        }

        /// <summary>
        /// Flushes every pending add, update and remove tracked by the shared context, not only
        /// those made through this repository.
        /// </summary>
        public async Task SaveChanges()
        {
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Update marks the entity and the entities reachable from it as modified, so saving writes
        /// all their columns.
        /// </summary>
        public void Update(T payload)
        {
            entities.Update(payload);
        }
    }
}
