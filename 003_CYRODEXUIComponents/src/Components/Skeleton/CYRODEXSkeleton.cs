using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.UI.Components.Enums;

namespace CYRODEX.UI.Components.Components.Skeleton;

public class CYRODEXSkeleton : ComponentBase
{
    /// <summary>
    /// Gets or sets the height of the skeleton.
    /// </summary>
    [Parameter] public string Height { get; set; } = "1.5rem";

    /// <summary>
    /// Gets or sets the width of the skeleton.
    /// </summary>
    [Parameter] public string Width { get; set; } = "100%";

    /// <summary>
    /// Gets or sets the background color of the skeleton.
    /// </summary>
    [Parameter] public string BackgroundColor { get; set; } = "#e6e6e6";

    /// <summary>
    /// Gets or sets the type of animation to be applied to the skeleton.
    /// </summary>
    [Parameter] public AnimationType AnimationType { get; set; }

    /// <summary>
    /// Gets or sets the type of skeleton (e.g., Circle, Rectangle).
    /// </summary>
    [Parameter] public SkeletonType Type { get; set; } = SkeletonType.Rectangle;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Pulse gives the fade animation; any other AnimationType falls back to the wave animation.
        string animationName = AnimationType == AnimationType.Pulse ? "fade" : "wave";
        // Circle gets a 50% radius, so it is round only when Width equals Height. Every other type
        // gets 10px corners.
        string borderRadius = Type == SkeletonType.Circle ? "50%" : "10px";
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "skeleton");
        __builder.AddAttribute(2, "style",
            "animation: " + animationName + " 2s linear infinite; background-color: " + BackgroundColor +
            "; width: " + Width + ";height: " + Height + "; border-radius: " + borderRadius);
        __builder.CloseElement();
        __builder.AddMarkupContent(3, "\n\n");
        // Keyframe names are global, and each skeleton emits identical definitions, so repeats do
        // not conflict. Wave shrinks the height to 80% and back every 2s.
        __builder.AddMarkupContent(4,
            "<style>\n    .skeleton {\n        opacity: 1;\n    }\n    \n    @keyframes fade {\n      0%, 100% { opacity: 0.3 }\n      50% { opacity: 1 }\n    }\n    \n    @keyframes wave {\n        0%,\n        100% {\n            transform: scaleY(1);\n        }\n        50% {\n            transform: scaleY(0.8);\n        }\n    }\n</style>");
    }
}
