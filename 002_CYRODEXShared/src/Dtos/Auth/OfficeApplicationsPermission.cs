/*
 * One application's permission entry for an office: the application, its main menus, a product
 * Guid, a ShowInNavMenu flag and an OfficeApplications string.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class OfficeApplicationsPermission
{
    public CYRODEX.Shared.Dtos.Auth.ApplicationDto Application { get; set; }
    public List<DtoForMainMenus> ApplicationMenus { get; set; }
    public bool ShowInNavMenu { get; set; }
    public Guid ProductId { get; set; }
    public int OfficeId { get; set; }
    public string OfficeApplications { get; set; }
}
