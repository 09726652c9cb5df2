/*
 * Lists the application permissions held within one office, given by OfficeId.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForOfficePermission
{
    public int OfficeId { get; set; }
    public System.Collections.Generic.List<CYRODEX.Shared.Dtos.Auth.OfficeApplicationsPermission> OfficeApplications { get; set; }
}
