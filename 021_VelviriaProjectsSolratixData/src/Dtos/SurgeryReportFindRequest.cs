/*
 * Filter criteria for a surgery report, with paging defaults of Skip 0 and Take int.MaxValue.
 */
using Velviria.Models.Enums.Solratix;

namespace Velviria.Projects.Solratix.Data.Dtos;

public class SurgeryReportFindRequest
{
    public DateTime? FromTime { get; set; }
    public DateTime? UntilTime { get; set; }
    public int? ClinicId { get; set; }
    public int? UserId { get; set; }
    public int? Skip { get; set; } = 0;
    public int? Take { get; set; } = int.MaxValue;
    public string SectionName { get; set; }
    public string ServiceName { get; set; }
    public string UserName { get; set; }
    public string DoctorName { get; set; }
    public string ClinicName { get; set; }
    /// <summary>
    /// Defaults to a new list holding every SurgeryStatuses value as an int, so no status is
    /// excluded unless the caller narrows it.
    /// </summary>
    public List<int> Statuses { get; set; } = Enum.GetValues<SurgeryStatuses>().Select(a => (int)a).ToList();
    public int? PatientId { get; set; }
}
