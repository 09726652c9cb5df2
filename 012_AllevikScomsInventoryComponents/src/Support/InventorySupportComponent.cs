/*
 * Renders a single TicketComponent in place of itself, passing its own three parameters through
 * and fixing the ticket view's remaining options: dynamic mode on, header menu hidden and issue
 * dropdown disabled. The tenant issue type is not a parameter; it is derived from ApplicationUrl
 * through MenuService.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Ticket.Components;

#pragma warning disable 1591

namespace Allevik.Scoms.Inventory.Components.Support
{
    public class InventorySupportComponent : ComponentBase
    {
        /// <summary>
        /// Parameters are set by the parent and read again on each render, so changes reach the
        /// ticket view on the next render.
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string? ApplicationUrl { get; set; }
        [Parameter] public string? MenuUrl { get; set; }

        /// <summary>
        /// Sequence numbers 0 to 7 must stay fixed per position so render diffing can match each
        /// attribute across renders.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<TicketComponent>(0);
            __builder.AddComponentParameter(1, "SubMenuId", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(this.SubMenuId));
            __builder.AddComponentParameter(2, "IsDynamic", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder.AddComponentParameter(3, "MenuUrl", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(this.MenuUrl));
            __builder.AddComponentParameter(4, "ApplicationUrl", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(this.ApplicationUrl));
            __builder.AddComponentParameter(5, "ShowHeaderMenu", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
            __builder.AddComponentParameter(6, "DisableIssueDropdown", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            // Recomputed from ApplicationUrl on every render, so a changed URL changes the issue
            // type.
            __builder.AddComponentParameter(7, "TenantIssueType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(MenuService.GetApplicationIdFromUrl(ApplicationUrl)));
            // Closes the component opened at sequence 0, and all parameters must be added before
            // it.
            __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
