namespace Velviria.Projects.Zalviro.Data.Models.Enums
{
    public enum ExcelCheckoutTypes
    {
        Cash,
        Check
    }
}
