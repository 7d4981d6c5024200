namespace Velviria.Modules.Exchequer.Data.Models.Dtos
{
    public class ReceiveDto : Velviria.Models.Dtos.ReceiveDto
    {
    }
}
