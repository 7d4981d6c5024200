/*
 * Wraps a TrFPMojudi record; HasAnbarColumn is true only when the record is present and its
 * WarehouseId is above zero.
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos
{
    public class FPMojudiDto
    {
        public TrFPMojudi FPMojudi { get; set; }
        public bool HasAnbarColumn => FPMojudi?.WarehouseId > 0;
    }
}
