/*
 * Carries optional search filters for an accounting query, on top of the fields inherited from
 * FindRequest; most members are nullable, so a caller can set only the filters it needs.
 */
using Velviria.Models.Enums.Entities;
using System.Collections.Generic;

namespace Velviria.Models.Dtos
{
    public class AccFindRequest : FindRequest
    {
        public AccountNatures? Nature { get; set; }
        public int? FromDocNum { get; set; }
        public int? UntilDocNum { get; set; }
        public int? PersonId { get; set; }
        public int? PersonGroupId { get; set; }
        public AccountTypes? AccountType { get; set; }
        public int? ProjectId { get; set; }
        public int? ProjectGroupId { get; set; }
        public int? CostCenterId { get; set; }
        public int? CostCenterGroupId { get; set; }
        public int? ActivityGroupId { get; set; }
        /// <summary>
        /// Has no initializer, so Codings stays null until a caller assigns a list.
        /// </summary>
        public List<int> Codings { get; set; }
        public bool? WithFloats { get; set; }
        public DocCats? DocCat { get; set; }
        public int? ProvienceId { get; set; }
        public int? CityId { get; set; }
        public DocCats? ExcludeCat { get; set; }
        /// <summary>
        /// Defaults to true, unlike the nullable filters, which start as null.
        /// </summary>
        public bool ZeroAccounts { get; set; } = true;
        /// <summary>
        /// Nullable but initialized to false, so it starts with a value rather than null.
        /// </summary>
        public bool? CheckSaleMali { get; set; } = false;
    }
}
