/*
 * Loads the receive articles that are not deleted and match the given persons, receive type and
 * calendar day, then groups them in memory by PersonId to total their prices.
 */
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Repository.Contracts;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Microsoft.EntityFrameworkCore;
using ReceiveFindRequest = Velviria.Modules.Exchequer.Data.Models.Dtos.ReceiveFindRequest;

namespace Velviria.Modules.Exchequer.Data.Repository
{
    public partial class ExchequerRepository : IExchequerRepository
    {
        #region Report
        public async Task<Dictionary<int, decimal>> FindReceiveByFilter(ReceiveFindRequest receiveFindRequest)
        {
            // Comparing the Date parts ignores time of day, so a receive at any hour on the
            // requested day matches.
            var workingArticles = await context.ExReceiveArticles.Where(a => !a.IsDeleted &&
                receiveFindRequest.FloatItemIds.Contains(a.PersonId) &&
                a.ReceiveType == receiveFindRequest.ReceiveType &&
                a.Receive.Date.Date == receiveFindRequest.Date.Date).ToListAsync();

            // For example, person 5 with 100 and 40 and person 7 with 60 give {5: 140, 7: 60}.
            // Requested persons with no matching articles are absent from the dictionary rather
            // than mapped to zero.
            return workingArticles.GroupBy(a => a.PersonId)
                .ToDictionary(a => a.Key, a => a.Sum(x => x.Price));
        } 
        #endregion

    }
}
