/*
 * Represents one page of an SMS report: the page count, response code, error flag and SMS rows.
 * The rows start as an empty list.
 */
using System.Text.Json.Serialization;

namespace Allevik.Scoms.Shared.Dtos;

public class SmsReportDto
{
    [JsonPropertyName("total_page")]
    public int TotalPage { get; set; }
    [JsonPropertyName("response_code")]
    public string ResponseCode { get; set; }
    public bool Error { get; set; }
    public List<SmsDto> Data { get; set; } = new List<SmsDto>();
}
