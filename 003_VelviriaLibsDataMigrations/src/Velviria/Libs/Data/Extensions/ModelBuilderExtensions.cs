using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using Velviria.Models.Base;
using Velviria.Models.Entities;

namespace Velviria.Libs.Data.Extensions
{
    public static class ModelBuilderExtensions
    {
        // Puts the filter on every root entity type assignable to T, rewritten for that type.
        public static void ApplyGlobalFilters<T>(this ModelBuilder modelBuilder, Expression<Func<T, bool>> filter)
        {
            var types = modelBuilder.Model.GetEntityTypes()
                .Where(e => e.BaseType == null && !e.IsOwned() && typeof(T).IsAssignableFrom(e.ClrType))
                .ToList();
            foreach (var type in types)
            {
                var parameter = Expression.Parameter(type.ClrType, filter.Parameters[0].Name);
                var body = ReplacingExpressionVisitor.Replace(filter.Parameters[0], parameter, filter.Body);
                modelBuilder.Entity(type.ClrType).HasQueryFilter(Expression.Lambda(body, parameter));
            }
        }

        // Each EntityDef's UpdatedBy is its own key UpdatedById to MainUsers, with no inverse collection.
        public static void CascadeUpdaterUserId(this ModelBuilder modelBuilder)
        {
            var types = modelBuilder.Model.GetEntityTypes()
                .Where(e => e.BaseType == null && !e.IsOwned() && typeof(EntityDef).IsAssignableFrom(e.ClrType))
                .ToList();
            foreach (var type in types)
            {
                modelBuilder.Entity(type.ClrType)
                    .HasOne(typeof(MainUsers), nameof(EntityDef.UpdatedBy))
                    .WithMany()
                    .HasForeignKey(nameof(EntityDef.UpdatedById));
            }
        }
    }
}
