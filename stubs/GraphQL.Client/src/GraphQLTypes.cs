// Stand-in for GraphQL.Client (not served here): request, response and error types of namespace GraphQL.
namespace GraphQL;

public class GraphQLRequest
{
    public string Query { get; set; }
    public string OperationName { get; set; }
    public object Variables { get; set; }
}

public class GraphQLResponse<T>
{
    public T Data { get; set; }
    public GraphQLError[] Errors { get; set; }
    public Dictionary<string, object> Extensions { get; set; }
}

public class GraphQLError
{
    public string Message { get; set; }
    public GraphQLLocation[] Locations { get; set; }
    public object[] Path { get; set; }
    public Dictionary<string, object> Extensions { get; set; }

    public override string ToString() => Message;
}

public class GraphQLLocation
{
    public uint Line { get; set; }
    public uint Column { get; set; }
}
