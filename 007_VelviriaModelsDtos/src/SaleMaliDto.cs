/*
 * Shows a financial-period entity with both bounds formatted as yyyy/MM/dd strings; a missing
 * bound stays null.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos
{
    public class SaleMaliDto
    {
        public MainSaleMali SaleMali { get; set; }

        public bool IsActive { get; set; }

        public string PersianFrom { get => SaleMali.From != null ? SaleMali.From?.ConvertMiladiToShamsi("yyyy/MM/dd") : null; }

        public string PersianUntil { get => SaleMali.Until != null ? SaleMali.Until?.ConvertMiladiToShamsi("yyyy/MM/dd") : null; }
    }
}
