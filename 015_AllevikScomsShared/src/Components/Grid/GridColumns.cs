using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Allevik.Scoms.Shared.Components.Grid;

/// <summary>
/// Groups a grid's GridColumn declarations; the columns still reach the enclosing grid.
/// </summary>
public class GridColumns : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}
