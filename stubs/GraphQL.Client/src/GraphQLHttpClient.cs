// Stand-in for GraphQL.Client.Http (not served here): sends a query as JSON by HTTP POST to the endpoint the caller gives.
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using GraphQL.Client.Abstractions;

namespace GraphQL.Client.Http;

public class GraphQLHttpClient : IGraphQLClient, IDisposable
{
    private readonly bool disposeHttpClient;

    public GraphQLHttpClient(string graphQLEndPoint, IGraphQLJsonSerializer serializer)
        : this(new Uri(graphQLEndPoint), serializer)
    {
    }

    public GraphQLHttpClient(Uri graphQLEndPoint, IGraphQLJsonSerializer serializer)
        : this(graphQLEndPoint, serializer, new HttpClient())
    {
        disposeHttpClient = true;
    }

    public GraphQLHttpClient(Uri graphQLEndPoint, IGraphQLJsonSerializer serializer, HttpClient httpClient)
    {
        EndPoint = graphQLEndPoint ?? throw new ArgumentNullException(nameof(graphQLEndPoint));
        JsonSerializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        HttpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
    }

    public Uri EndPoint { get; set; }
    public IGraphQLJsonSerializer JsonSerializer { get; }
    public HttpClient HttpClient { get; }

    public async Task<GraphQLResponse<TResponse>> SendQueryAsync<TResponse>(GraphQLRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
            throw new ArgumentNullException(nameof(request));
        using var message = new HttpRequestMessage(HttpMethod.Post, EndPoint)
        {
            Content = new StringContent(JsonSerializer.SerializeToString(request), Encoding.UTF8, "application/json")
        };
        message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/graphql-response+json"));
        message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        using var response = await HttpClient.SendAsync(message, cancellationToken).ConfigureAwait(false);
        var content = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        // A non-success status still carries a GraphQL answer when the server says so by its media type.
        var isGraphQLAnswer = response.Content.Headers.ContentType?.MediaType == "application/graphql-response+json";
        if (!response.IsSuccessStatusCode && !isGraphQLAnswer)
            throw new GraphQLHttpRequestException(response.StatusCode, content);
        return JsonSerializer.DeserializeResponse<TResponse>(content);
    }

    public void Dispose()
    {
        if (disposeHttpClient)
            HttpClient.Dispose();
    }
}

public class GraphQLHttpRequestException : Exception
{
    public GraphQLHttpRequestException(HttpStatusCode statusCode, string content)
        : base($"The HTTP request failed with status code {statusCode}")
    {
        StatusCode = statusCode;
        Content = content;
    }

    public HttpStatusCode StatusCode { get; }
    public string Content { get; }
}
