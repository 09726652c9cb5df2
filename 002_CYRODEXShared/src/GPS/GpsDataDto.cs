namespace CYRODEX.Shared.GPS;

public class GpsDataDto
{
    public int DeviceId { get; set; }
    public string Date { get; set; }
    public string Speed { get; set; }
}
