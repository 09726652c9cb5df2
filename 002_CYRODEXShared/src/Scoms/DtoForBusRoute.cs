/*
 * Describes one bus route with its driver, staff, device and office-year ids.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForBusRoute
{
    public string OfficeName { get; set; }
    public short RouteId { get; set; }
    public string RouteName { get; set; }
    public string DriverName { get; set; }
    public int StaffId { get; set; }
    public int DeviceId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string LicenceNo { get; set; }
    /// <summary>
    /// GpsDeviceId is a string kept separate from the int DeviceId.
    /// </summary>
    public string GpsDeviceId { get; set; }
}
