/*
 * Switches the page between a roles grid and a users-of-role grid. Clicking a role row hides the
 * roles grid, records that role's id and a title, and shows the users grid; going back restores
 * the roles grid. The tenant id is read once from local storage on initialisation.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Dtos.Auth;

namespace Allevik.Scoms.Auth.Components.Roles;

public partial class RoleUsersSetup : ComponentBase
{
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    public bool ShowRolesGrid { get; set; } = true;
    public bool ShowRoleUsersGrid { get; set; }
    public string Title { get; set; }
    public Guid RoleId { get; set; }
    public Guid TenantId { get; set; }

    /// <summary>
    /// The organisation id from the stored "orgnInfo" entry is the tenant, as on the roles page.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        TenantId = (await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo"))?.OrgnId ?? Guid.Empty;
    }

    private void HandleRoleGridRowClicked(TenantRolesDto role)
    {
        
         ShowRolesGrid = false;
         // A null role gives Guid.Empty and a title ending in an empty name.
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
