/*
 * Declares the parameters of a tooltip component: wrapped content, title text, a position, and an
 * Id that defaults to a new GUID string per instance unless set.
 */
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.Shared.Components.Tooltip
{
    public partial class ScomsTooltip : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string Id { get; set; } = Guid.NewGuid().ToString();

        [Parameter]
        public TooltipPosition Position { get; set; }
    }
}
