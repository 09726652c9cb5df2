/*
 * Splits SMS detail entries into two lists bound to the keys valid and invalid, and each list
 * starts empty.
 */
using System.Text.Json.Serialization;

namespace Allevik.Scoms.Shared.Dtos;

public class SmsResponseDataDto
{
    [JsonPropertyName("valid")] 
    public List<SmsDetailDto> Valid { get; set; } = new List<SmsDetailDto>();
    [JsonPropertyName("invalid")]
    public List<SmsDetailDto> InValid { get; set; } = new List<SmsDetailDto>();
}
