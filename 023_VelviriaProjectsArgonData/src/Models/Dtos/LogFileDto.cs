namespace Velviria.Projects.Argon.Data.Models.Dtos;

/// <summary>
/// A log file of the exchange's server, as its server lists them.
/// </summary>
public class LogFileDto
{
    public string FileName { get; set; }
}
