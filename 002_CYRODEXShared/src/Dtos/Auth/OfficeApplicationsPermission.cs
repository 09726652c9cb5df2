namespace CYRODEX.Shared.Dtos.Auth;

public class OfficeApplicationsPermission
{
    public DtoForApplicationMenus? Application { get; set; }
    public List<DtoForMainMenus> ApplicationMenus { get; set; }
    public bool ShowInNavMenu { get; set; }
    public Guid ProductId { get; set; }
}
