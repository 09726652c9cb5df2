namespace CYRODEX.Shared.GPS;

public class RealTimeGpsRequest
{
    public string DeviceIds { get; set; }
    public int Count { get; set; }
}
