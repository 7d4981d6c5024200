using Velviria.Models.Base;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;

public class ElContract : EntityDef
{
    public string Number { get; set; }
    public string Description { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Price { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int PersonId { get; set; }
    public FloatPersons Person { get; set; }
}
