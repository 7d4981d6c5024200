using Velviria.Models.Base;
using Velviria.Models.Enums.Elevator;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;

public class ElDeviceInsurance : EntityDef
{
    public string Number { get; set; }
    public string Description { get; set; }
    public ElInsuranceCompanies InsuranceCompany { get; set; }
    public ElInsuranceTypes InsuranceType { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal BuyPrice { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal SellPrice { get; set; }
    public int DeviceId { get; set; }
    public ElPersonDevice Device { get; set; }
}
