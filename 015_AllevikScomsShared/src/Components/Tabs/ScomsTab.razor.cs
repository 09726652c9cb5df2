/*
 * Each tab registers itself with the cascading ScomsTabs parent when initialized, which lets the
 * parent track it; its parameters carry label, content, visibility and disabled state.
 */
using Microsoft.AspNetCore.Components;

namespace Allevik.Scoms.Shared.Components.Tabs;

public partial class ScomsTab : ComponentBase
{
    [CascadingParameter] private ScomsTabs Parent { get; set; }
    [Parameter] public bool Show { get; set; } = true;
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public string Text { get; set; }
    [Parameter] public RenderFragment TabTemplate { get; set; }
    [Parameter] public string Id { get; set; }
    [Parameter] public bool IsDisabled { get; set; }
    [Parameter] public string Title { get; set; }

    protected override void OnInitialized()
    {
        // Parent comes only from an enclosing ScomsTabs; outside one it is null and this call
        // throws.
        Parent.AddPage(this);
    }
}
