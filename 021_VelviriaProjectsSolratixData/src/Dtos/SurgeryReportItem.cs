/*
 * Holds one flat surgery report row. Every value, including Paid, Remain and Cashback, is assigned
 * by the code that fills the row rather than computed here.
 */
using Velviria.Models.Entities;

namespace Velviria.Projects.Solratix.Data.Dtos;

public class SurgeryReportItem
{
    public int SurgeryId { get; set; }
    public int Row { get; set; }
    public string Patient { get; set; }
    public string Date { get; set; }
    public string Doctor { get; set; }
    public string TurnStatus { get; set; }
    public string Service { get; set; }
    public string Clinic { get; set; }
    public decimal ServicePrice { get; set; }
    public decimal Paid { get; set; }
    public decimal Remain { get; set; }
    public decimal Cashback { get; set; }
    public List<AkSurgeryReceives> Receives { get; set; }
}
