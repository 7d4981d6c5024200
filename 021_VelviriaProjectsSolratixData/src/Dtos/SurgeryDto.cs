/*
 * Summarises an AkSurgery for display. Service prices are totalled, receipts are netted into
 * TotalReceived, and the difference between the two drives TotalRemain and IsPaid. The list
 * properties build new child views with one-based Row numbers on every read.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos;

public class SurgeryDto
{
    public AkSurgery Surgery { get; set; }
    public int Row { get; set; }
    public string Date => Surgery.Date.ConvertMiladiToShamsi();
    public TimeSpan Time => Surgery.Date.TimeOfDay;
    public string SurgeryStatus => Surgery.Status.GetDescription();

    public string CreatedDate => Surgery.CreatedAt.ConvertMiladiToShamsi();

    public decimal TotalPrice => Surgery?.SurgeryServices?.Sum(a => a.Price) ?? 0;

    /// <summary>
    /// BinaePishPardakht receipts are subtracted rather than added: receipts of 500 and 200 of
    /// other types plus one of 100 of that type give 600. A missing receipt collection counts as 0.
    /// </summary>
    public decimal TotalReceived => (Surgery.SurgeryReceives?.Where(a => a.ReceiveType != SurgeryReceiveTypes.BinaePishPardakht)
                                    .Sum(a => a.Amount) ?? 0) - (Surgery.SurgeryReceives?.Where(a => a.ReceiveType == SurgeryReceiveTypes.BinaePishPardakht)
                                    .Sum(x => x.Amount) ?? 0);

    public decimal TotalRemain => TotalPrice - TotalReceived;

    public string SurgeryType => Surgery?.Turn?.TurnType == AkTurnTypes.Restorative ? "ترمیمی" : "نرمال";

    /// <summary>
    /// Overpayment counts as paid: a price of 1000 with 1200 received gives TotalRemain -200 and
    /// IsPaid true.
    /// </summary>
    public bool IsPaid => TotalRemain <= 0;

    public string PatientFullName => Surgery.Patient?.Name + " " + Surgery.Patient?.LastName;


    /// <summary>
    /// IsDone is fixed when each view is built, from whether the service status is Done.
    /// </summary>
    public List<SurgeryServiceDto> Services => Surgery.SurgeryServices?.Select((a, i) => new SurgeryServiceDto
    {
        Row = i + 1,
        SurgeryService = a,
        IsDone = a.Status == SurgeryServiceStatus.Done
    }).ToList();
    public List<SurgeryReceiveDto> Receives => Surgery.SurgeryReceives?.Select((a, i) => new SurgeryReceiveDto
    {
        Row = i + 1,
        Receive = a
    }).ToList();

    public List<PreSurgeryTaskDto> PreSurgeryTasks => Surgery.PreSurgeryTasks.Select((a, i) => new PreSurgeryTaskDto
    {
        Row = i + 1,
        PreSurgeryTask = a
    }).ToList();
}
