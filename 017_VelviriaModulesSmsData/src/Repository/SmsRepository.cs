/*
 * Reads, bulk-inserts and clears SmsSettings rows through the DatabaseContext given to the
 * constructor. InsertSmsSettings commits at once and returns the same list it was passed.
 * RemovePreSettings loads every row through GetSmsSettings and deletes them, so calling it before
 * InsertSmsSettings replaces the stored settings.
 */
using Velviria.Libs.Data;
using Velviria.Modules.Sms.Data.Repository.Contracts;
using Velviria.Models.Entities;
using Microsoft.EntityFrameworkCore;
using System.Collections.Immutable;

namespace Velviria.Modules.Sms.Data.Repository
{
    public class SmsRepository : ISmsRepository
    {
        private DatabaseContext context;
        public SmsRepository(DatabaseContext context)
        {
            this.context = context;
        }


        public async Task<List<SmsSettings>> GetSmsSettings()
        {

           return await context.Set<SmsSettings>().ToListAsync();
        
        
        }
        public async Task<List<SmsSettings>> InsertSmsSettings(List<SmsSettings> settings) 
        {
            await context.Set<SmsSettings>().AddRangeAsync(settings);

            await context.SaveChangesAsync();

            return settings;
        }

        public async Task RemovePreSettings()
        {
            // Loads the whole table as tracked entities so RemoveRange can mark each one deleted.
            var settings = await GetSmsSettings();
            
            
            
            // An empty table skips the save call entirely.
            if (settings.Any())
            {
                context.Set<SmsSettings>().RemoveRange(settings);

                await context.SaveChangesAsync();
            }

        }
    }
}
