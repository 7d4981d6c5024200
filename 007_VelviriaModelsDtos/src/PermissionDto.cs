/*
 * Pairs a permission entity with a selection flag, for permission checklists.
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos
{
    public class PermissionDto
    {
        public MainPermissions Permission { get; set; }
        public bool IsSelected { get; set; }
    }
}
