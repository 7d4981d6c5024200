namespace Velviria
{
    /// <summary>The Persian date that the modules name without a using: the PersianDateTime package's type under the root namespace.</summary>
    public class PersianDateTime : global::PersianDateTime.PersianDateTime
    {
        public PersianDateTime(DateTime dateTime) : base(dateTime) { }
        public PersianDateTime(int year, int month, int day) : base(year, month, day) { }
    }
}
