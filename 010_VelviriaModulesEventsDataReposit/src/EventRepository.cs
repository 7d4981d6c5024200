/*
 * Reads cheque records from the context's ExCheques set, loads each one's statuses, bank and
 * person, and wraps each record in a ChequeDto for callers of IEventRepository.
 */
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Modules.Events.Data.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velviria.Modules.Events.Data.Repository
{
    public class EventRepository : IEventRepository
    {
        /// <summary>
        /// Context supplied by the constructor; the query in GetCheques runs through it.
        /// </summary>
        private readonly DatabaseContext context;

        public EventRepository(DatabaseContext context)
        {
            this.context = context;
            
        }

        /// <summary>
        /// Returns every cheque as a ChequeDto; when the table is empty the result is an empty
        /// list, not null.
        /// </summary>
        public async Task<List<ChequeDto>> GetCheques(FilterChequeRequest request)
        {
            // AsNoTracking keeps the loaded entities out of the change tracker, so edits to them
            // are not saved through this context. AsSplitQuery loads the three included
            // navigations with separate SQL queries instead of one joined query.
            return  await context.ExCheques.Include(a => a.ChequeStatuses)
                                            .Include(a => a.Bank)
                                            .Include(a => a.Person)
                                            .Select(a => new ChequeDto
                                            { 
                                                
                                                    Cheque = a,
                                               
                                            })
                                              .AsNoTracking()
                                              .AsSplitQuery()
                                              .ToListAsync();
        }
        
    }
}
