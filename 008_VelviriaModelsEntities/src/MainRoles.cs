/*
 * A named role with an active flag and four credit amounts. It is linked to its users, to
 * permissions through MainRolePermissions, and to float groups through FloatGroupRoles.
 */
using Velviria.Models.Base;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class MainRoles:EntityDef
    {
        public string Name { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Each credit amount keeps two decimals, so 1500 is stored as 1500.00.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal BuyCredit { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal SellCredit { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal BuyRequestCredit { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal ApproveBuyRequestCredit { get; set; }
        public ICollection<MainUsers> Users { get; set; }
        public ICollection<MainRolePermissions> RolePermissions { get; set; }
        public ICollection<FloatGroupRoles> FloatGroupRoles { get; set; }
    }
}
