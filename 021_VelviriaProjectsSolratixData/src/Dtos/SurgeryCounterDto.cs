/*
 * Wraps a surgery counter with a Row, type and status descriptions, converted dates, and its items
 * as numbered SurgeryCounterItemDto rows.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class SurgeryCounterDto
    {
        public int Row { get; set; }

        public AkSurgeryCounters Counter { get; set; }

        public string CounterType => Counter.CounterType.GetDescription();

        public string CounterStatus => Counter.CounterStatus.GetDescription();

        public string Date => Counter.Date.ConvertMiladiToShamsi();

        /// <summary>
        /// Both manager values are null until ManagerResponseDate is set.
        /// </summary>
        public string ManagerDate => Counter.ManagerResponseDate?.ConvertMiladiToShamsi();

        public TimeSpan? ManagerTime => Counter.ManagerResponseDate?.TimeOfDay;

        /// <summary>
        /// Numbers items from 1 in collection order and builds a new list on each read.
        /// </summary>
        public List<SurgeryCounterItemDto> CounterItems => Counter.CounterItems
            .Select((a,i) => new SurgeryCounterItemDto { CounterItem = a, Row = i+1 })
            .ToList();
    }
}
