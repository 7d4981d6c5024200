/*
 * One node of a category tree: level, name, optional parent and related account, several flags,
 * child categories and products.
 */
using Velviria.Models.Base;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrCats : EntityDef
    {

        public byte Level { get; set; }
        public string Name { get; set; }


        /// <summary>
        /// A null ParentCatId leaves ParentCat empty; IsRoot is stored on its own and is not
        /// derived from it.
        /// </summary>
        public int? ParentCatId { get; set; }

        public TrCats ParentCat { get; set; }


        public int? RelatedAccountId { get; set; }
        public AccAccounts RelatedAccount { get; set; }



        /// <summary>
        /// Not stored. It returns Name when ParentCat is null or not loaded; otherwise it returns,
        /// for example, "Drinks - Tea" for parent Drinks and name Tea, one level up only.
        /// </summary>
        [NotMapped]
        public string NameWithParent { get => ParentCat is null ? Name : ParentCat.Name + " - " + Name; }

        public bool IsRoot { get; set; }
        public int UId { get; set; }
        public bool IncludeInCashier { get; set; }
        public bool IsAccessory { get; set; } = false;

        public ICollection<TrCats> Children { get; set; }
        public ICollection<TrProducts> Products { get; set; }
        public bool IsExtra { get; set; }
    }
}
