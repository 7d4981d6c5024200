using Mapster;
using Velviria.Models.Dtos;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Modules.Trade.Data.Service;

public partial class MojudiService : IMojudiService
{
    // Mapster deep-copies members of the same type by default; the ledger rows carry their lines'
    // variable entities (Vars), whose navigations reach the whole model, so those are passed on as
    // they are.
    static MojudiService()
    {
        TypeAdapterConfig<SimpleProductMojudiDto, ItemMojudtiDto>.NewConfig().ShallowCopyForSameType(true);
    }
}
