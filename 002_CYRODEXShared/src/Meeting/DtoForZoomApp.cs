/*
 * Stores one staff member's meeting app registration: app name and id, client id and secret, and
 * redirect uri.
 */
namespace CYRODEX.Shared.Meeting;

public class DtoForZoomApp
{
    public int StaffId { get; set; }
    public string AppName { get; set; }
    public string ClientId { get; set; }
    public string ClientSecret { get; set; }
    public string RedirectUri { get; set; }
    public int AppId { get; set; }
}
