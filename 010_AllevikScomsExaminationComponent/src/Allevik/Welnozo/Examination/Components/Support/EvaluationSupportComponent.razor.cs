/*
 * Renders one TicketComponent, passing SubMenuId, MenuUrl and ApplicationUrl through from the
 * parent. It fixes IsDynamic on, the header menu off and the issue dropdown disabled. The tenant
 * issue type comes from ApplicationUrl.
 */
using System;
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Ticket.Components;

namespace Allevik.Welnozo.Examination.Components.Support
{
    public class EvaluationSupportComponent : ComponentBase
    {
        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string ApplicationUrl { get; set; }

        [Parameter]
        public string MenuUrl { get; set; }

        /// <summary>
        /// Each attribute keeps a fixed sequence number, 0 to 7, so Blazor can diff render frames
        /// between renders. Renumbering or reordering them changes how updates are matched.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<TicketComponent>(0);
            __builder.AddAttribute(1, "SubMenuId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(SubMenuId));
            __builder.AddAttribute(2, "IsDynamic", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder.AddAttribute(3, "MenuUrl", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(MenuUrl));
            __builder.AddAttribute(4, "ApplicationUrl", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(ApplicationUrl));
            __builder.AddAttribute(5, "ShowHeaderMenu", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
            __builder.AddAttribute(6, "DisableIssueDropdown", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            // On each render, the TenantIssueType Guid is recomputed from ApplicationUrl by
            // MenuService.GetApplicationIdFromUrl.
            __builder.AddAttribute(7, "TenantIssueType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(MenuService.GetApplicationIdFromUrl(ApplicationUrl)));
            __builder.CloseComponent();
        }
    }
}
