/*
 * One request made by a user: its time, the device name and the IpInfo location.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class UserActivity
{
    public DateTime RequestTime { get; set; }
    public string DeviceName { get; set; }
    public IpInfo IpInfo { get; set; }
}
