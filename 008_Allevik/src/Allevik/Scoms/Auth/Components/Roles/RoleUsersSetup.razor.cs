using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Dtos.Auth;

namespace Allevik.Scoms.Auth.Components.Roles;

public partial class RoleUsersSetup : ComponentBase
{
    public bool ShowRolesGrid { get; set; } = true;
    public bool ShowRoleUsersGrid { get; set; }
    public string Title { get; set; }
    public Guid RoleId { get; set; }

    /// <summary>
    /// Only one grid shows at a time: the roles grid hides before the users grid opens.
    /// </summary>
    private void HandleRoleGridRowClicked(TenantRolesDto role)
    {
        
         ShowRolesGrid = false;
         // A null role yields Guid.Empty and a title of "Users of ".
         RoleId = role?.RoleId ?? Guid.Empty;
         Title = $"Users of {role?.RoleName}";
         ShowRoleUsersGrid = true;
         StateHasChanged();
    }
    
    private void RoleUsersGridGoBack()
    {
        ShowRoleUsersGrid = false;
        ShowRolesGrid = true;
        StateHasChanged();
    }
}
