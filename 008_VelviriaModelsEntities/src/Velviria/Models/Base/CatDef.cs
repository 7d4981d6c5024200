/*
 * Adds a Children collection of TEntity to EntityDef, where TEntity must itself derive from
 * EntityDef.
 */
using System.Collections.Generic;

namespace Velviria.Models.Base
{
    public class CatDef<TEntity> : EntityDef where TEntity : EntityDef
    {
        public virtual ICollection<TEntity> Children { get; set; }
    }
}
