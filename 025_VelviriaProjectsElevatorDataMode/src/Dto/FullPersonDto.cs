/*
 * Holds one person's summary row: active contract, dates as strings, and a balance formatted for
 * display.
 */
using System;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class FullPersonDto
    {
        public int Row { get; set; }
        public FloatPersons Person { get; set; }
        public ContractDto? ActiveContract { get; set; }
        public bool HasActiveContract => ActiveContract != null;
        public string FirstExpireInsuranceDate { get; set; }
        public string LatestServiceDate { get; set; }
        public decimal AccountRemain { get; set; }
        /// <summary>
        /// A positive balance gets the first suffix; zero or negative shows its absolute value with
        /// the second, e.g. -1500 becomes 1,500 plus that suffix.
        /// </summary>
        public string AccountRemainValue => AccountRemain > 0 ? $"{AccountRemain:N0} بد" : $"{Math.Abs(AccountRemain):N0} بس";
    }
}
