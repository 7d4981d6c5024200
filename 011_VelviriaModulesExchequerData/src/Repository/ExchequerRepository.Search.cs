/*
 * Searches exchequer receive records. ReceiveSearch opens a fresh context from _contextFactory,
 * queries Receives, narrows them by creation date when a full range is given, sorts newest Date
 * first and copies each row into a ReceiveDto. Search passes only a date range to ReceiveSearch,
 * and GetPayments loads Payment entities and converts them to PaymentDto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

using Velviria.Libs.Data.Context;

using Velviria.Models.Enums;
using Velviria.Models.Dtos;
using Velviria.Models.Helpers;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Repository.Contracts;
using Prism.Logging;

namespace Velviria.Modules.Exchequer.Data.Repository
{
    public partial class ExchequerRepository : IExchequerRepository
    {
        public async Task<IEnumerable<ExReportDto>> Search(ExFindRequest req)
        {
            return await Task.Run(async () =>
            {
                var result = new List<ExReportDto>();
                var dates = req.DateRange.FormatDateFilter();

                using (var context = _contextFactory.CreateContext())
                {
                    // Only DateRange is set on the new request, so other criteria on req do not
                    // reach ReceiveSearch.
                    var receives = await ReceiveSearch(new ExFindRequest { DateRange = dates });
                }

                return await Task.FromResult(result);
            });
        }

        public async Task<IEnumerable<PaymentDto>> GetPayments()
        {
            // Loads every Payment with no filter, through EntityHelper rather than a context from
            // _contextFactory.
            var data = await EntityHelper.GetListAsync<Velviria.Models.Entities.Exchequer.Payment>();

            return Cast<IEnumerable<Velviria.Models.Entities.Exchequer.Payment>, IEnumerable<PaymentDto>>(data);
        }

        public async Task<IEnumerable<ReceiveDto>> ReceiveSearch(ExFindRequest request)
        {
            return await Task.Run(async () =>
            {
                var result = new List<ReceiveDto>();
                var dates = request.DateRange.FormatDateFilter();

                using (var context = _contextFactory.CreateContext())
                {
                    var registration = context.Receives.Where(x => x != null);

                    // The filter applies only when both bounds are set. With DateFrom given and
                    // DateTo null, every receive is returned. The check reads the request's own
                    // range, while the comparison uses the formatted dates.
                    if ((request.DateRange != null) && (request.DateRange.DateFrom != null && request.DateRange.DateTo != null))
                        registration = registration.Where(x => (x.CreateDate >= dates.DateFrom.ToBeginOrEndDayDate())
                            && ((x.CreateDate <= dates.DateTo.ToBeginOrEndDayDate(true))));

                    // Any runs as its own query, so when nothing matches, the load is skipped and
                    // an empty list is returned.
                    if (registration.Any())
                    {
                        // Rows are filtered on CreateDate but sorted by Date. AsNoTracking fits
                        // because the rows are only read and copied.
                        var registrationData = await registration
                            .OrderByDescending(x => x.Date)
                            .AsNoTracking()
                            .ToListAsync();

                        foreach (var rec in registrationData)
                        {
                            var data = new ReceiveDto();

                            // Each entity is first mapped to an EntityBaseDto, which Assign then
                            // copies onto the new ReceiveDto.
                            var source = ModelMapperHelper<Velviria.Models.Entities.Exchequer.Receive, EntityBaseDto>.MappingProperties(rec);

                            data.Assign(source);

                            result.Add(data);
                        }
                    }
                }

                return await Task.FromResult(result);
            });
        }
    }
}
