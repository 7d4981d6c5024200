namespace Velviria.Models.Enums.Elevator
{
    public enum ElServiceStatuses
    {
        Init = 0,
        Submitted,
        Created = Init,
        Closed = Submitted
    }

    public enum ElInsuranceTypes
    {
    }

    public enum ElInsuranceCompanies
    {
    }
}
