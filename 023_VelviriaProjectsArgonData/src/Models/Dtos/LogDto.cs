namespace Velviria.Projects.Argon.Data.Models.Dtos;

public class LogDto
{
    public LogFileDto LogFile { get; set; }
}
