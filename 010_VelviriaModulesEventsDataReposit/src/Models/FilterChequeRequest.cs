namespace Velviria.Modules.Events.Data.Models
{
    // The events list takes every cheque; the request carries no filter yet.
    public class FilterChequeRequest
    {
    }
}
