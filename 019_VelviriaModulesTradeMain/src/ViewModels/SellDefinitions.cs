using Velviria.Models.Enums.Entities;

namespace Velviria.Modules.Trade.Main.ViewModels;

// Document categories the cashier screens give the vouchers they write, mapped onto the stored DocCats values.
public static class SellDefinitions
{
    public enum AccDocCat
    {
        Daily = (int)DocCats.General,
    }

    public static int ToEntity(this AccDocCat cat) => (int)cat;

    public static T ToEnum<T>(this int value) where T : struct, Enum => (T)Enum.ToObject(typeof(T), value);
}
