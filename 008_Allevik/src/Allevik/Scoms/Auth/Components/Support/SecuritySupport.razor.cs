/*
 * Renders a TicketComponent as a fixed ticket view for the given submenu, passing the menu and
 * application URLs straight through. The header menu and issue dropdown are turned off, and the
 * tenant issue type comes from MenuService based on the application URL.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Ticket.Components;
using System;

namespace Allevik.Scoms.Auth.Components.Support
{
    public class SecuritySupport : ComponentBase
    {
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers 0–7 must stay fixed literals so Blazor's diff can match each
            // parameter between renders.
            builder.OpenComponent<TicketComponent>(0);
            builder.AddComponentParameter(1, "SubMenuId", SubMenuId);
            builder.AddComponentParameter(2, "IsDynamic", true);
            builder.AddComponentParameter(3, "MenuUrl", MenuUrl);
            builder.AddComponentParameter(4, "ApplicationUrl", ApplicationUrl);
            builder.AddComponentParameter(5, "ShowHeaderMenu", false);
            builder.AddComponentParameter(6, "DisableIssueDropdown", true);
            builder.AddComponentParameter(7, "TenantIssueType", MenuService.GetApplicationIdFromUrl(ApplicationUrl));
            builder.CloseComponent();
        }
    }
}
