/*
 * Lets SearchResult go through System.Text.Json by its runtime shape: the type names its converter
 * by attribute, reading always builds a StaffSearchResponse, and writing uses the value's actual
 * type.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CYRODEX.Shared.Scoms;

[JsonConverter(typeof(SearchResultConverter))]
public class SearchResult
{
}

/// <summary>
/// Search results arrive as staff/student rows: each is read as a StaffSearchResponse.
/// </summary>
public class SearchResultConverter : JsonConverter<SearchResult>
{
    public override SearchResult Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => JsonSerializer.Deserialize<CYRODEX.Shared.Dtos.Auth.StaffSearchResponse>(ref reader, options);

    public override void Write(Utf8JsonWriter writer, SearchResult value, JsonSerializerOptions options)
    {
        // Serializing the bare base type through the serializer would come back into this
        // converter, so it is written directly as an empty object.
        if (value.GetType() == typeof(SearchResult))
        {
            writer.WriteStartObject();
            writer.WriteEndObject();
            return;
        }
        JsonSerializer.Serialize(writer, value, value.GetType(), options);
    }
}
