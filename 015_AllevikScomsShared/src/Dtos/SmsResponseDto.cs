using System.Text.Json.Serialization;

namespace Allevik.Scoms.Shared.Dtos;

/// <summary>
/// The SMS gateway's answer to a send: an error flag, its message and the accepted and refused numbers.
/// </summary>
public class SmsResponseDto
{
    [JsonPropertyName("error")]
    public bool Error { get; set; }
    [JsonPropertyName("message")]
    public string? Message { get; set; }
    [JsonPropertyName("data")]
    public SmsResponseDataDto? Data { get; set; }
}
