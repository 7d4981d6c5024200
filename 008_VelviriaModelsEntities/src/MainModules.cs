/*
 * A module with a name, a thumbnail and a Priority number, owning the menu entries that point at
 * it through ModuleId.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class MainModules : EntityDef
    {
        public string Name { get; set; }
        public string Thumbnail { get; set; }
        public int Priority { get; set; }
        public virtual ICollection<MainModuleMenus> Menus { get; set; }
    }
}
