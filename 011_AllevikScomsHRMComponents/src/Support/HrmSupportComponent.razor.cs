/*
 * Renders a single ticket component as this component's whole content. It forwards the sub-menu
 * id, menu URL and application URL it receives from its parent, and fixes the other ticket options
 * as constants. The issue type is worked out again from the application URL on every render.
 */
#pragma warning disable 1591

namespace Allevik.Scoms.HRM.Components.Support
{
    public class HrmSupportComponent : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// If the parent omits this, it stays Guid.Empty and is passed on unchanged.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.Parameter]
        public System.Guid SubMenuId { get; set; }

        [global::Microsoft.AspNetCore.Components.Parameter]
        public string ApplicationUrl { get; set; }

        [global::Microsoft.AspNetCore.Components.Parameter]
        public string MenuUrl { get; set; }

        /// <summary>
        /// The sequence numbers 0 to 7 must stay fixed literals, because the renderer uses them to
        /// match parameters between renders.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::Allevik.Scoms.Ticket.Components.TicketComponent>(0);
            __builder.AddComponentParameter(1, "SubMenuId", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(
SubMenuId
            ));
            __builder.AddComponentParameter(2, "IsDynamic", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(
true
            ));
            __builder.AddComponentParameter(3, "MenuUrl", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(
MenuUrl
            ));
            __builder.AddComponentParameter(4, "ApplicationUrl", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(
ApplicationUrl
            ));
            // These constants hide the header menu and disable the issue dropdown on the ticket
            // view.
            __builder.AddComponentParameter(5, "ShowHeaderMenu", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(
false
            ));
            __builder.AddComponentParameter(6, "DisableIssueDropdown", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(
true
            ));
            // Derived from ApplicationUrl on each render, so changing that parameter also changes
            // the issue type.
            __builder.AddComponentParameter(7, "TenantIssueType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(
Allevik.Scoms.Shared.Services.MenuService.GetApplicationIdFromUrl(ApplicationUrl)
            ));
            __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
