using Velviria.Models.Entities;

namespace Velviria.Modules.Sms.Data.Repository.Contracts
{
    public interface ISmsRepository
    {
        Task<List<SmsSettings>> GetSmsSettings();
        Task<List<SmsSettings>> InsertSmsSettings(List<SmsSettings> settings);
        Task RemovePreSettings();
    }
}
