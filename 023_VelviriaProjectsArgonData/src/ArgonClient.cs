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
        /// Queries and results are serialized as JSON with Newtonsoft.
        /// </summary>
        public ArgonClient() : base("http://203.0.113.10/graphql/", new NewtonsoftJsonSerializer()) { }
    }
}
