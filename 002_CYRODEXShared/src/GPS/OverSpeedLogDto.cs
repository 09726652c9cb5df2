/*
 * Records one over-speed entry for a vehicle and driver; Speed is nullable, so a missing reading
 * stays null instead of becoming 0.
 */
namespace CYRODEX.Shared.GPS;

public class OverSpeedLogDto
{
    public string VehicleNo { get; set; }
    public string DriverName { get; set; }
    public DateTime Date { get; set; }
    public double? Speed { get; set; }
    public string Timestamp { get; set; }
}
