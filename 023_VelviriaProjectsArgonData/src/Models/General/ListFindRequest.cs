namespace Velviria.Projects.Argon.Data.Models.General;

/// <summary>
/// A page request: PageIndex counts from 1.
/// </summary>
public record ListFindRequest(int PageIndex, int PageSize);
