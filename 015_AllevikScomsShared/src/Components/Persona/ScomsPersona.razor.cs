using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Allevik.Scoms.Shared.Components.Persona;

/// <summary>
/// Round avatar showing ImageUrl, or Initials when there is no image. Its size, shape and colours
/// come from a style rule scoped to this instance's element id.
/// </summary>
public class ScomsPersona : ComponentBase
{
    /// <summary>
    /// Gets or sets the size of the persona component.
    /// </summary>
    [Parameter] public string Size { get; set; } = "50px";

    /// <summary>
    /// Gets or sets the background color of the persona element.
    /// </summary>
    [Parameter] public string BackgroundColor { get; set; } = ScomsConfig.ColorPalette.Primary;

    /// <summary>
    /// Gets or sets the border color of the persona component.
    /// </summary>
    [Parameter] public string BorderColor { get; set; } = ScomsConfig.ColorPalette.Primary;

    /// <summary>
    /// Gets or sets the color of the persona.
    /// </summary>
    [Parameter] public string Color { get; set; } = "white";

    /// <summary>
    /// Gets or sets the font size of the persona item.
    /// </summary>
    [Parameter] public string FontSize { get; set; } = "14px";

    /// <summary>
    /// Gets or sets the ID of the persona.
    /// </summary>
    [Parameter] public string Id { get; set; } = Guid.NewGuid().ToString();
    
    /// <summary>
    /// The display title to be shown in the tooltip (optional).
    /// </summary>
    [Parameter] public string Title { get; set; }
    
    /// <summary>
    /// The initials to display when no image is available.
    /// </summary>
    [Parameter] public string Initials { get; set; }
    
    /// <summary>
    /// The URL of the image to display.
    /// </summary>
    [Parameter] public string ImageUrl { get; set; }

    /// <summary>
    /// Whether to show a border around the avatar.
    /// </summary>
    [Parameter] public bool ShowBorder { get; set; }

    /// <summary>
    /// Renders the image or the initials along with the persona's own style rules.
    /// </summary>
    /// <param name="builder"></param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "scoms-persona-container overflow-hidden");
        // The style rule below targets "#persona_" + Id, so this prefix and the one in the rule
        // must stay identical. The default Id is a fresh GUID per instance. Giving two avatars the
        // same Id makes their rules target the same selector.
        builder.AddAttribute(2, "id", "persona_" + Id);
        // A null, empty or whitespace-only ImageUrl counts as no image, so the initials are shown
        // instead.
        if (!string.IsNullOrWhiteSpace(ImageUrl))
        {
            builder.OpenElement(3, "img");
            builder.AddAttribute(4, "src", ImageUrl);
            builder.AddAttribute(5, "alt");
            builder.AddAttribute(6, "style", "height: 100%;width: 100%;");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "p-2");
            builder.AddAttribute(9, "style", $"font-size: {FontSize}!important;");
            builder.AddContent(10, Initials);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n\n");

        builder.OpenElement(12, "style");
        // The dynamic parts go through AddContent, which HTML-encodes them. The fixed CSS text
        // goes through AddMarkupContent.
        builder.AddContent(13, "#persona_" + Id);
        builder.AddMarkupContent(14, " {\n        display: flex;\n        justify-content: center;\n        align-items: center;\n        object-fit: cover!important;\n        object-position: center;\n        width: ");
        builder.AddContent(15, Size);
        builder.AddMarkupContent(16, "!important;\n        height: ");
        builder.AddContent(17, Size);
        builder.AddMarkupContent(18, "!important;\n        border-radius: 50%!important;\n        color: ");
        builder.AddContent(19, Color);
        builder.AddMarkupContent(20, "!important;\n        background-color: ");
        builder.AddContent(21, BackgroundColor);
        builder.AddMarkupContent(22, "!important;\n        border: ");
        // Bootstrap's border-box sizing keeps the outer size at Size, so the 5px border eats into
        // it. A 50px avatar keeps a 40px inner area.
        builder.AddContent(23, ShowBorder ? "5px solid " + BorderColor : "0px");
        builder.AddMarkupContent(24, ";\n    }\n");
        builder.CloseElement();
    }
}
