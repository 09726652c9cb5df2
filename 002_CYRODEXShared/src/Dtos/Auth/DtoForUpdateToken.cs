namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForUpdateToken
{
    public string DeviceToken { get; set; }
    public string DeviceType { get; set; }
    public int UserId { get; set; }
    public string AppVersion { get; set; }
}
