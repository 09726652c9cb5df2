/*
 * Sends the user to the relative authentication/login route as soon as the component initializes,
 * and renders nothing itself.
 */
using Microsoft.AspNetCore.Components;

namespace Allevik.Scoms.Mobile.Components.Component.Redirection;

public class RedirectToLogin : ComponentBase
{
    [Inject] NavigationManager Navigation { get; set; } = default!;

    protected override void OnInitialized()
    {
        // Navigate to login page
        Navigation.NavigateTo("authentication/login");
    }
}
