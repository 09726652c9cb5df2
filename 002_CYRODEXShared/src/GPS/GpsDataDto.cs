namespace CYRODEX.Shared.GPS;

public class GpsDataDto
{
    public int DeviceId { get; set; }
    public string Date { get; set; }
    public string Speed { get; set; }
    public string Timestamp { get; set; }
    public string Longitude { get; set; }
    public string Latitude { get; set; }
}
