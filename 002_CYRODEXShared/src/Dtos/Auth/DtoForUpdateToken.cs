/*
 * Records a device token for a user, together with the DeviceTypes value and the app version as a
 * string.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForUpdateToken
{
    public string DeviceToken { get; set; }
    public CYRODEX.Shared.Enum.DeviceTypes DeviceType { get; set; }
    public string UserId { get; set; }
    public string AppVersion { get; set; }
}
