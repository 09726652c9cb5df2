/*
 * Requests a device's GPS history over a range given both as DateTime dates and as separate
 * time-of-day strings.
 */
namespace CYRODEX.Shared.GPS;

public class GpsHistoryRequestDto
{
    public string FromTime { get; set; }
    public string ToTime { get; set; }
    public string DeviceId { get; set; }
    public System.DateTime FromDate { get; set; }
    public System.DateTime ToDate { get; set; }
}
