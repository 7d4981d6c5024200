// Stand-in for GraphQL.Client.Serializer.Newtonsoft (not served here): JSON of requests and responses through Newtonsoft.Json.
using GraphQL.Client.Abstractions;
using GraphQL.Client.Abstractions.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace GraphQL.Client.Serializer.Newtonsoft;

public class NewtonsoftJsonSerializer : IGraphQLJsonSerializer
{
    public NewtonsoftJsonSerializer() : this(DefaultJsonSerializerSettings)
    {
    }

    public NewtonsoftJsonSerializer(JsonSerializerSettings jsonSerializerSettings)
    {
        JsonSerializerSettings = jsonSerializerSettings ?? throw new ArgumentNullException(nameof(jsonSerializerSettings));
    }

    // camelCase names, enums as CONSTANT_CASE strings (GraphQL enum values), unknown members ignored.
    public static JsonSerializerSettings DefaultJsonSerializerSettings => new()
    {
        ContractResolver = new CamelCasePropertyNamesContractResolver(),
        MissingMemberHandling = MissingMemberHandling.Ignore,
        Converters = { new ConstantCaseEnumConverter() }
    };

    public JsonSerializerSettings JsonSerializerSettings { get; }

    public string SerializeToString(GraphQLRequest request) => JsonConvert.SerializeObject(request, JsonSerializerSettings);

    public GraphQLResponse<TResponse> DeserializeResponse<TResponse>(string json)
    {
        var serializer = JsonSerializer.Create(JsonSerializerSettings);
        // Dates stay as written and numbers read as decimal, so raw values keep their text.
        using var reader = new JsonTextReader(new StringReader(json))
        {
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Decimal
        };
        var root = JObject.Load(reader);
        var data = root["data"];
        return new GraphQLResponse<TResponse>
        {
            Data = data is null || data.Type == JTokenType.Null ? default : data.ToObject<TResponse>(serializer),
            Errors = root["errors"] is JArray errors && errors.Count > 0 ? errors.ToObject<GraphQLError[]>(serializer) : null,
            Extensions = root["extensions"] is JObject extensions ? extensions.ToObject<Dictionary<string, object>>(serializer) : null
        };
    }
}

public class ConstantCaseEnumConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) => (Nullable.GetUnderlyingType(objectType) ?? objectType).IsEnum;

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value is null)
            writer.WriteNull();
        else
            writer.WriteValue(value.ToString().ToConstantCase());
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        var enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
        switch (reader.TokenType)
        {
            case JsonToken.Null:
                return enumType == objectType ? throw new JsonSerializationException($"null is not a {enumType.Name}") : null;
            case JsonToken.Integer:
                return Enum.ToObject(enumType, Convert.ToInt64(reader.Value));
            case JsonToken.String:
                var text = ((string)reader.Value).Replace("_", "");
                foreach (var name in Enum.GetNames(enumType))
                    if (string.Equals(name.Replace("_", ""), text, StringComparison.OrdinalIgnoreCase))
                        return Enum.Parse(enumType, name);
                if (long.TryParse(text, out var number))
                    return Enum.ToObject(enumType, number);
                throw new JsonSerializationException($"'{reader.Value}' is not a value of {enumType.Name}");
            default:
                throw new JsonSerializationException($"unexpected {reader.TokenType} for {enumType.Name}");
        }
    }
}
