namespace Velviria.Projects.Argon.Data.Models.Find;

/// <summary>
/// Date range (whole days, both ends included) and an optional person; no person means everyone.
/// </summary>
public class PersonFindRequest
{
    public DateTime From { get; set; }
    public DateTime Until { get; set; }
    public int? PersonId { get; set; }
}
