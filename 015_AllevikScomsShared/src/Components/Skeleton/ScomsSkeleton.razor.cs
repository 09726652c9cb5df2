/*
 * Holds the parameters of a placeholder skeleton block (its height, width, background color, kind
 * and animation), each with a default used when the parent passes none.
 */
using Microsoft.AspNetCore.Components;

namespace Allevik.Scoms.Shared.Components.Skeleton;

public partial class ScomsSkeleton : ComponentBase
{
    [Parameter]
    public string Height { get; set; } = "1.5rem";

    [Parameter]
    public string Width { get; set; } = "100%";

    [Parameter]
    public string BackgroundColor { get; set; } = "#e6e6e6";

    [Parameter]
    public ScomsSkeletonType Type { get; set; } = ScomsSkeletonType.Rectangle;

    [Parameter]
    public AnimationType AnimationType { get; set; } = AnimationType.Pulse;
}
