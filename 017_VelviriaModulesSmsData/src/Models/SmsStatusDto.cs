/*
 * Immutable record pairing an SMS active flag with a double balance.
 */
namespace Velviria.Modules.Sms.Data.Models
{
    public record SmsStatusDto(bool IsActive , double Balance);
    
}
