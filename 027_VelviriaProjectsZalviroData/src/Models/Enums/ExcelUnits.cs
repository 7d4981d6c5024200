using System.ComponentModel;

namespace Velviria.Projects.Zalviro.Data.Models.Enums
{
    // Values are the tax system's unit codes, matched against TrUnits.TaxCode.
    public enum ExcelUnits
    {
        [Description("کیلوگرم")]
        Kilogram = 164,
        [Description("متر")]
        Meter = 165,
        [Description("عدد")]
        Number = 1627,
        [Description("دستگاه")]
        Device = 1631
    }
}
