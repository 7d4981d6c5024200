namespace Velviria.Projects.Argon.Data.Models.Dtos;

/// <summary>
/// A person (float item) with the national code and mobile of its person record.
/// </summary>
public class ArgPersonDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string NationalCode { get; set; }
    public string Mobile { get; set; }
}
