using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Dtos.Inputs;
using Velviria.Models.Enums.Entities;

namespace Velviria.Libs.Data.Shared.Services.Sms.Contracts;

public interface ISharedSmsService
{
    Task<bool> HasActivePatter(PatternTypes pattern);
    Task<Response<PayamakResultDto>> SendSms(PayamakInput input);
    Task<Response<bool>> HasCompanyFeature(string companyName, FeatureTypes feature);
}
