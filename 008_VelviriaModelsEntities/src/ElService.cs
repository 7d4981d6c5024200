/*
 * Holds one service record with its date, serviceman, description, linked document, articles and a
 * status.
 */
using System;
using System.Collections.Generic;
using Velviria.Models.Base;
using Velviria.Models.Enums.Elevator;

namespace Velviria.Models.Entities;

public class ElService : EntityDef
{
    public int UId { get; set; }
    public DateTime Date { get; set; }
    public int ServicemanId { get; set; }
    public ElServiceman Serviceman { get; set; } 
    public string Description { get; set; }
    public int DocId { get; set; }
    public AccDocs Doc { get; set; }
    public ICollection<ElServiceArticles> Articles { get; set; }
    /// <summary>
    /// Defaults to Created, so a record built without setting Status starts in that state.
    /// </summary>
    public ElServiceStatuses Status { get; set; } = ElServiceStatuses.Created;
}
