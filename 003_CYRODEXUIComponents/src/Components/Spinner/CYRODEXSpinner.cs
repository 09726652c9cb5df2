/*
 * Draws a CSS ring spinner with an optional label, with all of its styling scoped to one instance.
 * The outer div gets the id spinner_ plus a per-instance GUID, and the inline style block prefixes
 * every rule with that id. Two spinners with different colors or sizes on one page therefore do
 * not override each other.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace CYRODEX.UI.Components.Components.Spinner;

public class CYRODEXSpinner : ComponentBase
{
    /// <summary>
    /// Gets or sets the color of the spinner.
    /// </summary>
    [Parameter] public string Color { get; set; } = "#002a5c";

    /// <summary>
    /// Gets or sets the width of the loader.
    /// </summary>
    [Parameter] public string LoaderWidth { get; set; } = "6px";

    /// <summary>
    /// Gets or sets the size of the spinner.
    /// </summary>
    [Parameter] public string Size { get; set; } = "50px";

    /// <summary>
    /// Gets or sets the label to display below the spinner.
    /// </summary>
    [Parameter] public string Label { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the spinner is centered.
    /// </summary>
    [Parameter] public bool Centered { get; set; } = false;

    /// <summary>
    /// Generated once when the instance is created and not a [Parameter], so the element id and the
    /// style selectors built from it match on every render.
    /// </summary>
    public string Id { get; set; } = Guid.NewGuid().ToString();

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "id", "spinner_" + Id);
        // Centered adds the centered class, which the last style rule turns into fixed positioning
        // at the middle of the viewport; otherwise only a trailing space is appended.
        __builder.AddAttribute(2, "class", "spinner-container w-100 " + (Centered ? "centered" : ""));
        __builder.AddAttribute(3, "style", "z-index: 10000");
        __builder.AddMarkupContent(4, "<div class=\"spinner\"></div>");
        // A null or empty Label renders no text element at all.
        if (!string.IsNullOrEmpty(Label))
        {
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "spinner-text");
            __builder.AddContent(7, Label);
            __builder.CloseElement();
        }

        __builder.CloseElement();
        __builder.AddMarkupContent(8, "\n\n");
        __builder.OpenElement(9, "style");
        __builder.AddMarkupContent(10, "\n    #spinner_");
        __builder.AddContent(11, Id);
        // The spin keyframes name has no id prefix, so every instance defines the same global
        // animation; the definitions are identical, so which one applies makes no difference.
        __builder.AddMarkupContent(12, " {\n        display: flex;\n        flex-direction: column;\n        align-items: center;\n        justify-content: center;\n        height: 100%;\n    }\n    @keyframes spin {\n        0% { transform: rotate(0deg); }\n        100% { transform: rotate(360deg); }\n    }\n    #spinner_");
        __builder.AddContent(13, Id);
        // The ring is a light gray border on all sides with only the top edge in Color, and
        // rotating it shows a moving arc. With the defaults that is a 50px circle whose 6px border
        // has a #002a5c top, turning once per second.
        __builder.AddMarkupContent(14, " .spinner {\n        border: ");
        __builder.AddContent(15, LoaderWidth);
        __builder.AddMarkupContent(16, " solid #f3f3f3!important;\n        border-top: ");
        __builder.AddContent(17, LoaderWidth);
        __builder.AddContent(18, " solid ");
        __builder.AddContent(19, Color);
        __builder.AddMarkupContent(20, "!important;\n        border-radius: 50%;\n        width: ");
        __builder.AddContent(21, Size);
        __builder.AddMarkupContent(22, "!important;\n        height: ");
        __builder.AddContent(23, Size);
        __builder.AddMarkupContent(24, "!important;\n        animation: spin 1s linear infinite;\n    }\n    #spinner_");
        __builder.AddContent(25, Id);
        __builder.AddMarkupContent(26, " .spinner-text {\n        margin: 10px 0;\n        color: ");
        __builder.AddContent(27, Color);
        __builder.AddMarkupContent(28, "!important;\n    }\n    #spinner_");
        __builder.AddContent(29, Id);
        __builder.AddMarkupContent(30, " .spinner-container {\n        display: flex;\n        flex-direction: column;\n        align-items: center;\n        justify-content: center;\n        height: 100%;\n    }\n    #spinner_");
        __builder.AddContent(31, Id);
        __builder.AddMarkupContent(32, ".centered {\n        position: fixed;\n        top: 50%;\n        left: 50%;\n        transform: translate(-50%, -50%);\n    }\n");
        __builder.CloseElement();
    }
}
