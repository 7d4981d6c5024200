namespace Velviria.Models.Enums.Elevator
{
    public enum ElServiceStatuses
    {
        Created,
        Submitted,
        Closed,
        Init
    }

    public enum ElInsuranceTypes
    {
    }

    public enum ElInsuranceCompanies
    {
    }
}
