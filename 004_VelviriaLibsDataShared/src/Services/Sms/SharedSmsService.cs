using System.IO;
using GraphQL;
using Velviria.Libs.Data.Shared.Clients;
using Velviria.Libs.Data.Shared.Repositories.Sms.Contracts;
using Velviria.Libs.Data.Shared.Services.Sms.Contracts;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Dtos.Inputs;
using Velviria.Models.Enums.Entities;

namespace Velviria.Libs.Data.Shared.Services.Sms;

/// <summary>
/// Pattern SMS through the vendor's server. A message goes out only for a pattern switched on in
/// the SMS settings; the server's queries are read from Graphs/&lt;operation&gt;.gpql, and any
/// failure to reach it comes back as a failed response, not an exception.
/// </summary>
public class SharedSmsService : ISharedSmsService
{
    private readonly ISharedSmsRepository repo;
    private readonly SmsClient client;

    public SharedSmsService(ISharedSmsRepository repo, SmsClient client)
    {
        this.repo = repo;
        this.client = client;
    }

    public async Task<bool> HasActivePatter(PatternTypes pattern) => await repo.HasActivePattern(pattern);

    public async Task<Response<PayamakResultDto>> SendSms(PayamakInput input)
    {
        if (input is null || string.IsNullOrWhiteSpace(input.Destination))
            return Response<PayamakResultDto>.Failure(ResponseStatus.Error, "شماره گیرنده پیامک مشخص نشده است");
        if (!await repo.HasActivePattern(input.PatternType))
            return Response<PayamakResultDto>.Failure(ResponseStatus.Error, "الگوی این پیامک در تنظیمات فعال نیست");
        return await Send<PayamakResultDto>(nameof(SendSms), new { input });
    }

    public async Task<Response<bool>> HasCompanyFeature(string companyName, FeatureTypes feature)
    {
        if (string.IsNullOrWhiteSpace(companyName))
            return Response<bool>.Failure(ResponseStatus.Error, "نام شرکت مشخص نشده است");
        return await Send<bool>(nameof(HasCompanyFeature), new { companyName, feature });
    }

    /// <summary>
    /// Sends one operation and returns the first root field of the answer, which the server gives
    /// as a Response of its own.
    /// </summary>
    private async Task<Response<T>> Send<T>(string operation, object variables)
    {
        try
        {
            var request = new GraphQLRequest { Query = File.ReadAllText("Graphs/" + operation + ".gpql"), OperationName = operation, Variables = variables };
            var result = await client.SendQueryAsync<Dictionary<string, Response<T>>>(request);
            var answer = result.Data?.Values.FirstOrDefault();
            if (answer is null)
                return Response<T>.Failure(ResponseStatus.Exception, "خطا در عملیات :" + result.Errors?.FirstOrDefault()?.Message);
            return answer;
        }
        catch (Exception ex)
        {
            return Response<T>.Failure(ResponseStatus.Exception, "خطا در ارتباط با سرور پیامک : " + ex.Message);
        }
    }
}
