/*
 * Declares the check for whether any active SMS setting uses a pattern type.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Libs.Data.Shared.Repositories.Sms.Contracts
{
    public interface ISharedSmsRepository
    {
        public Task<bool> HasActivePattern(PatternTypes pattern);
    }
}
