/*
 * Represents one sent SMS record. ApiCredit and DeliveryAt bind to snake_case keys, and both stay
 * strings rather than numbers or dates.
 */
using System.Text.Json.Serialization;

namespace Allevik.Scoms.Shared.Dtos;

public class SmsDto
{
    public int Id { get; set; }
    public string Receiver { get; set; }
    public string Network { get; set; }
    public string Message { get; set; }
    [JsonPropertyName("api_credit")] 
    public string ApiCredit { get; set; }
    [JsonPropertyName("delivery_at")]
    public string DeliveryAt { get; set; }
}
