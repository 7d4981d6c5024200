namespace Velviria.Projects.Zalviro.Data.Models.Enums
{
    public enum ExcelOperationTypes
    {
        Part,
        Wages,
        Outsource
    }
}
