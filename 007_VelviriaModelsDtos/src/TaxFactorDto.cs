/*
 * Wraps a tax factor and exposes its status description and its dates converted with
 * ConvertMiladiToShamsi. TaxFactor must be set first, and a null StatusDate yields null.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos
{
    public class TaxFactorDto
    {
        public TrTaxFactors TaxFactor { get; set; } = null!;
        public string Status { get => TaxFactor.TaxFactorStatus.GetDescription(); }
        public string SendDate { get => TaxFactor.SendDate.ConvertMiladiToShamsi(); }
        public string? StatusDate { get => TaxFactor.StatusDate?.ConvertMiladiToShamsi(); }
    }
}
