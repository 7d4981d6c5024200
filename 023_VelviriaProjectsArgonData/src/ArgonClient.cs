namespace Velviria.Projects.Argon.Data
{
    using GraphQL.Client.Http;
    using GraphQL.Client.Serializer.Newtonsoft;

    /// <summary>
    /// Callers construct it without arguments; endpoint and serializer are fixed here.
    /// </summary>
    public class ArgonClient : GraphQLHttpClient
    {
        /// <summary>
        /// The exchange's GraphQL address: the ArgonServerUrl app setting, this machine when it is
        /// not set.
        /// </summary>
        public static string ServerUrl => System.Configuration.ConfigurationManager.AppSettings["ArgonServerUrl"] ?? "http://127.0.0.1/graphql/";

        /// <summary>
        /// Queries and results are serialized as JSON with Newtonsoft.
        /// </summary>
        public ArgonClient() : base(ServerUrl, new NewtonsoftJsonSerializer()) { }
    }
}
