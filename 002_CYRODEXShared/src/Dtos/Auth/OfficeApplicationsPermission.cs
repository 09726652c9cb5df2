namespace CYRODEX.Shared.Dtos.Auth;

public class OfficeApplicationsPermission
{
    public string Application { get; set; }
    public string ApplicationMenus { get; set; }
    public bool ShowInNavMenu { get; set; }
    public Guid ProductId { get; set; }
}
