namespace Velviria.Models.Enums.Entities
{
    // Named float kinds compared with FloatItems.FloatType (a FloatTypes). DbInitializer seeds the system
    // sales person as a FloatPersons row, whose FloatItem keeps the default FloatTypes.Person.
    public static class FloatType
    {
        public const FloatTypes SalesPerson = FloatTypes.Person;
    }
}
