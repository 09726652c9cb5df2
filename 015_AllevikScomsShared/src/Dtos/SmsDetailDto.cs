using System.Text.Json.Serialization;

namespace Allevik.Scoms.Shared.Dtos;

/// <summary>
/// One number of a send, as the SMS gateway lists it among the valid or invalid ones.
/// </summary>
public class SmsDetailDto
{
    [JsonPropertyName("mobile")]
    public string? Mobile { get; set; }
    [JsonPropertyName("network")]
    public string? Network { get; set; }
    [JsonPropertyName("status")]
    public string? Status { get; set; }
}
