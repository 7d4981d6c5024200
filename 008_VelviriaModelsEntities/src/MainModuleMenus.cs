/*
 * One menu entry of a module, arranged as a tree through ParentId and the inherited Children.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class MainModuleMenus:CatDef<MainModuleMenus>
    {
        public int ModuleId { get; set; }
        public MainModules Module { get; set; }
        public int UID { get; set; }
        public string Name { get; set; }
        public bool IsRoot { get; set; }
        public string Icon { get; set; }
        public string ActionView { get; set; }
        public int? ParentId { get; set; }
        public MainModuleMenus Parent { get; set; }
        /// <summary>
        /// IsNewTab is not stored, so it is false on every new instance.
        /// </summary>
        [NotMapped]
        public bool IsNewTab { get; set; }
        /// <summary>
        /// True when the entry has no children, whether Children is null or empty; three children
        /// give false. The setter ignores assignments, so the value is always derived.
        /// </summary>
        [NotMapped]
        public bool TreeViewButtonVisible { get => Children == null || Children.Count <= 0; set { } }
    }
}
