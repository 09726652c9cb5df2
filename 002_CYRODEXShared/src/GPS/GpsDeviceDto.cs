/*
 * Describes a tracked GPS device by its identity, registration and contact details, its speed
 * limit, and its last reported date and speed.
 */
namespace CYRODEX.Shared.GPS;

public class GpsDeviceDto
{
    public int Id { get; set; }
    public decimal MaxSpeedLimit { get; set; }
    public int CreatedBy { get; set; }
    public int UpdatedBy { get; set; }
    /// <summary>
    /// DeviceId here is a string, while Id is the int key; GpsDataDto carries an int DeviceId.
    /// </summary>
    public string DeviceId { get; set; }
    public string DeviceName { get; set; }
    public string LicenceNo { get; set; }
    public string DeviceModel { get; set; }
    public string DevicePhoneNo { get; set; }
    public string ICCID { get; set; }
    public string Date { get; set; }
    /// <summary>
    /// Speed is text here, unlike the double in GpsDataDto, so comparing it with MaxSpeedLimit
    /// needs a parse first.
    /// </summary>
    public string Speed { get; set; }
}
