/*
 * Answers whether the SMS settings table holds an active row for a given pattern type, querying
 * through an injected DatabaseContext.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Libs.Data.Shared.Repositories.Sms.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Libs.Data.Shared.Repositories.Sms;

public class SharedSmsRepository : ISharedSmsRepository
{
    private DatabaseContext context;

    /// <summary>
    /// AnyAsync runs the check in the database, so no settings rows are loaded.
    /// </summary>
    public SharedSmsRepository(DatabaseContext context)
    {
        this.context = context;

    }

    /// <summary>
    /// has active pattern
    /// </summary>
    /// <param name="pattern"></param>
    /// <returns></returns>
    public async Task<bool> HasActivePattern(PatternTypes pattern)
        => await context.Set<SmsSettings>().AnyAsync(a => a.Pattern == pattern && a.IsActive);  

}
