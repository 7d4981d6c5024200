/*
 * Prism event that delivers a whole sequence of TrFPMojudi entities at once.
 */
using Velviria.Models.Entities;
using Prism.Events;

namespace Velviria.Modules.Trade.Data.Events
{
    public class AddFPMojudiEvent: PubSubEvent<IEnumerable<TrFPMojudi>>
    {
    }
}
