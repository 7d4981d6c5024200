/*
 * Wraps a FloatPersons customer with a row number, derives contact details from it, and carries
 * date strings and flags that callers set.
 */
using System.Linq;
using Velviria.Models.Entities;
using Prism.Mvvm;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class CustomerDto : NumericDto<FloatPersons>
    {
        public CustomerDto(FloatPersons customer) : base(customer, 0)
        {
        }

        public CustomerDto(FloatPersons customer, int row) : base(customer, row)
        {
        }

        public FloatPersonRelations Relation => Item.Relations?.FirstOrDefault(a => a.IsAlternativePerson);

        /// <summary>
        /// Uses the first alternative-person relation's phone, then Mobile, then Phone, and finally
        /// an empty string, so the result is never null.
        /// </summary>
        public string Phone => Relation?.Phone ?? Item.Mobile ?? Item.Phone ?? string.Empty;

        public string? LatestReserveDate { get; set;  }

        public string? LatestServiceDate { get; set;  }
        public string? LatestContractDate { get; set;  }

        public bool IsSelected { get; set; }

        public string? PersonName => Item?.FloatItem?.Name;

        public bool IsServiceAdded { get; set; }
    }
}
