/*
 * Carries one GPS fix for a device, with position and speed as doubles and the date and timestamp
 * kept as text.
 */
namespace CYRODEX.Shared.GPS;

public class GpsDataDto
{
    public int DeviceId { get; set; }
    public string Date { get; set; }
    public double Speed { get; set; }
    public string Timestamp { get; set; }
    public double Longitude { get; set; }
    public double Latitude { get; set; }
}
