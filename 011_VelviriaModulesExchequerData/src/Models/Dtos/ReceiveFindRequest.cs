namespace Velviria.Modules.Exchequer.Data.Models.Dtos
{
    public class ReceiveFindRequest : Velviria.Models.Dtos.ReceiveFindRequest
    {
    }
}
