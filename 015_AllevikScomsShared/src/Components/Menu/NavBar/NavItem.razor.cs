using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Dtos.Auth;

namespace Allevik.Scoms.Shared.Components.Menu.NavBar;

public class NavItem : ComponentBase
{

    [Parameter]
    public string Url { get; set; }

    [Parameter]
    public string Icon { get; set; }

    [Parameter]
    public string Text { get; set; }

    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public bool IsActive { get; set; }

    [Parameter]
    public EventCallback OnClick { get; set; }

    [CascadingParameter]
    public CYRODEXNavBar NavBar { get; set; }
    /// <summary>
    /// Each item registers itself with the cascading navigation bar once, on first initialisation;
    /// there is no matching removal here.
    /// </summary>
    protected override void OnInitialized()
    {
        // The item must be rendered inside a CYRODEXNavBar cascade, or NavBar is null and this call
        // throws.
        NavBar.AddNav(this);
    }
}
