/*
 * Two holders each keep a single ResultData string. Only the bulk form binds it explicitly to the
 * lowercase key resultdata.
 */
namespace Allevik.Scoms.Shared.Dtos;
public class ResultJsonObject
{
    public string ResultData { get; set; }
}

public class BulkResultJsonObject
{
    [System.Text.Json.Serialization.JsonPropertyName("resultdata")]
    public string ResultData { get; set; }
}
