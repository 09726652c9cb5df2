/*
 * Renders a fixed "Overview" heading; the sub-menu id, application URL and menu URL it takes as
 * parameters do not change what it outputs.
 */
using Allevik.Scoms.Shared;
using Microsoft.AspNetCore.Components;

namespace Allevik.Scoms.Utilities.Components.Overview
{
    public class UtilitiesOverviewComponent:ComponentBase
    {
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<h2>Overview</h2>");
        }
    }
}
