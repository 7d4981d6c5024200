/*
 * Extends the common find request with optional document filters: category, user, automatic and
 * final flags, a number range, account nature and type, and person, project, cost-center and
 * activity filters by item or by group. Every filter is nullable, and null marks a filter as not
 * given.
 */
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Dtos
{
    public class DocFindRequest : FindRequest
    {
        public DocCats? Cat { get; set; }
		public int? UserId { get; set; }
		public bool? IsAutomatic { get; set; }
        public bool? IsFinal { get; set; }
        public bool? Separated { get; set; }
        public AccountNatures? AccNature { get; set; }
        /// <summary>
        /// FromNum and UntilNum bound a range of document numbers.
        /// </summary>
        public int? FromNum { get; set; }
        public int? UntilNum { get; set; }
        public int? PersonGroupId { get; set; }
        public int? PersonId { get; set; }
        public int? ProjectId { get; set; }
        public int? ProjectGroupId { get; set; }
        public int? CostCenterId { get; set; }
        public int? CostCenterGroupId { get; set; }
        public int? ActivityId { get; set; }
        public int? ActivityGroupId { get; set; }
        public int? AccountId { get; set; }
        public AccountTypes? AccountType { get; set; }
        public bool? WithPreAmount { get; set; }
        public string DocSubject { get; set; }
        public bool? JustTempDocs { get; set; }
    }
}
