namespace Velviria.Modules.Trade.Data.Utils;

public class VelviriaVerhoffProvider : TaxCollectData.Library.VerhoffProvider
{
}
