/*
 * Holds the device counts for a GPS summary, with active, inactive, running and stopped devices
 * each as an int.
 */
namespace CYRODEX.Shared.GPS;

public class GpsOverviewDto
{
    public int ActiveDevices { get; set; }
    public int InActiveDevices { get; set; }
    public int RunningDevices { get; set; }
    public int StoppedDevices { get; set; }
}
