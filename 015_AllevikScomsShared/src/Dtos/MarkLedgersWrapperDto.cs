/*
 * Wraps a list of MarkLedgersDto under the JSON key data; the list starts empty.
 */
using System.Text.Json.Serialization;

namespace Allevik.Scoms.Shared.Dtos
{
    public class MarkLedgersWrapperDto
    {
        [JsonPropertyName("data")]
        public List<MarkLedgersDto> Data { get; set; } = new List<MarkLedgersDto>();
    }
}
