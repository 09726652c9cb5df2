/*
 * Renders a TicketComponent in dynamic mode with the header menu hidden and the issue dropdown
 * disabled. It passes through the submenu id and both url parameters, and derives the tenant issue
 * type from ApplicationUrl through MenuService.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Allevik.Scoms.Ticket.Components;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Utilities.Components.Support;
public class UtilitiesSupportComponent : ComponentBase
{
    #region Parameters
    [Parameter]
    public Guid SubMenuId { get; set; }
    [Parameter] public string? ApplicationUrl { get; set; }
    [Parameter] public string? MenuUrl { get; set; }
    #endregion
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The sequence numbers 0 to 7 are fixed constants so the renderer can match each frame
        // across renders when it diffs the tree.
        __builder.OpenComponent<TicketComponent>(0);
        __builder.AddComponentParameter(1, "SubMenuId", SubMenuId);
        __builder.AddComponentParameter(2, "IsDynamic", true);
        __builder.AddComponentParameter(3, "MenuUrl", MenuUrl);
        __builder.AddComponentParameter(4, "ApplicationUrl", ApplicationUrl);
        __builder.AddComponentParameter(5, "ShowHeaderMenu", false);
        __builder.AddComponentParameter(6, "DisableIssueDropdown", true);
        // The issue type is recomputed from ApplicationUrl on every render, so a changed
        // ApplicationUrl parameter also changes it.
        __builder.AddComponentParameter(7, "TenantIssueType", MenuService.GetApplicationIdFromUrl(ApplicationUrl));
        __builder.CloseComponent();
    }
}
