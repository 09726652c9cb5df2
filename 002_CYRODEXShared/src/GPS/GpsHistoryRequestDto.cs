namespace CYRODEX.Shared.GPS;

public class GpsHistoryRequestDto
{
    public string FromTime { get; set; }
    public string ToTime { get; set; }
    public int DeviceId { get; set; }
    public string FromDate { get; set; }
    public string ToDate { get; set; }
}
