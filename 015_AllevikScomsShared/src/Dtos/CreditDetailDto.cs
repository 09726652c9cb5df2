using System.Text.Json.Serialization;

namespace Allevik.Scoms.Shared.Dtos;

/// <summary>
/// The SMS gateway's credit check: credit left and messages sent so far.
/// </summary>
public class CreditDetailDto
{
    [JsonPropertyName("available_credit")]
    public int AvailableCredit { get; set; }
    [JsonPropertyName("total_sms_sent")]
    public int TotalSmsSent { get; set; }
}
