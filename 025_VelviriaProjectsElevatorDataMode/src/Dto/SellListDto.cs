/*
 * Represents one sale with its article lines; totals are recomputed from Articles on every read,
 * and the display strings come from date conversion and enum descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Models.Enums.Entities;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class SellListDto
    {
        public int Id { get; set; }
        public int UId { get; set; }

        public List<SellArticleListDto> Articles { get; set; } = new List<SellArticleListDto>();

        /// <summary>
        /// Sum of line TotalPrice minus sum of line Discount; e.g. lines of 100 and 50 with
        /// discounts 10 and 0 give 140.
        /// </summary>
        public decimal TotalPrice => Articles.Sum(a => a.TotalPrice) - Articles.Sum(a => a.Discount);

        /// <summary>
        /// Adds the sale-level Extra and Cost to the sum of line FinalPrice values and subtracts
        /// the sale-level Discount, which is separate from the line discounts.
        /// </summary>
        public decimal FinalPrice => Articles.Sum(a => a.FinalPrice) + Extra + Cost - Discount;

        public DateTime Date { get; set; }

        public TimeSpan Time { get; set; }
        public bool IsFormal { get; set; }

        public decimal Cost { get; set; }
        public decimal Extra { get; set; }
        public decimal Discount { get; set; }
        public string? Desc { get; set; }

        public int TotalCount => Articles.Count();

        public string? Serial { get; set; }

        public FactorTypes FactorType { get; set; }

        public DateTime? ExpireDate { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public string Customer { get; set; }

        public string User { get; set; }

        public int DocUId { get; set; }

        public string Updater { get; set; }

        public string PersianDate => Date.ConvertMiladiToShamsi();

        public string PersianFactorType => FactorType.GetDescription();

        public string? PersianUpdatedAt => UpdatedAt?.ConvertMiladiToShamsi();

        public bool HasTaxFactor { get; set; }

        public int FormalUId { get; set; }

        /// <summary>
        /// FormalUId wins when positive; 0 or a negative value falls back to UId.
        /// </summary>
        public int PresentUId => FormalUId > 0 ? FormalUId : UId;

        public bool? IsCash { get; set; }

        /// <summary>
        /// True only for formal sales whose IsCash is true; a null IsCash counts as false.
        /// </summary>
        public bool IsCashFactor => IsFormal && IsCash.GetValueOrDefault();
    }
}
