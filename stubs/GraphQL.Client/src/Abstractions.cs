// Stand-in for GraphQL.Client (not served here): the client and serializer contracts, and the string helpers callers use.
using System.Text.RegularExpressions;

namespace GraphQL.Client.Abstractions
{
    public interface IGraphQLClient
    {
        Task<GraphQLResponse<TResponse>> SendQueryAsync<TResponse>(GraphQLRequest request, CancellationToken cancellationToken = default);
    }

    public interface IGraphQLJsonSerializer
    {
        string SerializeToString(GraphQLRequest request);
        GraphQLResponse<TResponse> DeserializeResponse<TResponse>(string json);
    }
}

namespace GraphQL.Client.Abstractions.Utilities
{
    public static class StringExtensions
    {
        private static readonly Regex WordBoundary = new("(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])|[_\\s-]+");

        public static IEnumerable<string> SplitWords(this string text) =>
            WordBoundary.Split(text ?? "").Where(w => w.Length > 0);

        public static string ToUpperCase(this string text) => text?.ToUpperInvariant();

        public static string ToConstantCase(this string text) =>
            text is null ? null : string.Join("_", text.SplitWords().Select(w => w.ToUpperInvariant()));
    }
}
