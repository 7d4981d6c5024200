using GraphQL.Client.Http;
using GraphQL.Client.Serializer.Newtonsoft;

namespace Velviria.Libs.Data.Shared.Clients;

/// <summary>
/// GraphQL client of the vendor's server, which sends the pattern SMS of a company and answers
/// which features its licence holds. The endpoint is the SmsServerUrl app setting, this machine
/// when it is not set.
/// </summary>
public class SmsClient : GraphQLHttpClient
{
    public SmsClient() : base(System.Configuration.ConfigurationManager.AppSettings["SmsServerUrl"] ?? "http://localhost/graphql/", new NewtonsoftJsonSerializer()) { }
}
