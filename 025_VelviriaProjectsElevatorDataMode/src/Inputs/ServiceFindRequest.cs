/*
 * Service search criteria: an optional date range, serviceman, customer and status, each null
 * unless set.
 */
using System;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Elevator;

namespace Velviria.Projects.Elevator.Data.Models.Inputs
{
    public class ServiceFindRequest
    {
        public DateTime? From { get; set; } = null;

        public DateTime? Until { get; set; } = null;

        public int? ServicemanId { get; set; } = null;

        public int? CustomerId { get; set; } = null;

        public ElServiceStatuses? ServiceStatus { get; set; } = null;
    }
}
