/*
 * Holds receive search criteria: a set of item ids, an optional receive type and a date.
 */
using System;
using System.Collections.Generic;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Dtos
{
    public class ReceiveFindRequest
    {
        public IEnumerable<int> FloatItemIds { get; set; }

        public ReceiveTypes? ReceiveType { get; set; }

        public DateTime Date { get; set; }
    }
}
