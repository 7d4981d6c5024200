/*
 * Entity for one Value string belonging to a required TrVariables row through VarId, and
 * referenced by TrArticleProductVars rows.
 */
using System.Collections.Generic;
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class TrVariableValues : EntityDef
    {
        #region ForeignKeys
        public int VarId { get; set; }
        public TrVariables Var { get; set; }
        #endregion ForeignKeys

        public string Value { get; set; }

        public ICollection<TrArticleProductVars> ArticleVars { get; set; }

    }
}
