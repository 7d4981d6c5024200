namespace Velviria.Models.Enums.Entities
{
    // Offered as a list by the personnel edit dialog; no member is named by any file.
    public enum RoleRastes
    {
    }
}
