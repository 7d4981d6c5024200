/*
 * Customer filter modes with three values, each reachable under two names; e.g. RelatedContract
 * equals AllCustomers.
 */
namespace Velviria.Projects.Elevator.Data.Models.Enums
{
    public enum CustomerFilterTypes
    {
        AllCustomers = 0,
        CustomerGroups = 1,
        RemainCustomers = 2,
        RelatedContract = AllCustomers,
        ByGroup = CustomerGroups,
        CustomersWithoutService = RemainCustomers
    }
}
