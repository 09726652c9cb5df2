/*
 * Holds the persona component's settings: element id, size, font size, text color, background and
 * border colors, whether the border shows, and an optional title, initials and image URL.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.UI.Components.Configuration;

namespace CYRODEX.UI.Components.Components.Persona
{
    public partial class CYRODEXPersona
    {
        /// <summary>
        /// Each instance gets a fresh GUID string unless the caller supplies an id.
        /// </summary>
        [Parameter]
        public string Id { get; set; } = Guid.NewGuid().ToString();

        [Parameter]
        public string Size { get; set; } = "50px";

        /// <summary>
        /// This default is read when the component is created; if UiConfig.Color is null, it is
        /// null.
        /// </summary>
        [Parameter]
        public string BackgroundColor { get; set; } = UiConfig.Color?.ThemeColor!;

        [Parameter]
        public string BorderColor { get; set; } = UiConfig.Color?.ThemeColor!;

        [Parameter]
        public string Color { get; set; } = "white";

        [Parameter]
        public string? Title { get; set; }

        [Parameter]
        public string? Initials { get; set; }

        [Parameter]
        public string? ImageUrl { get; set; }

        [Parameter]
        public string FontSize { get; set; } = "14px";

        /// <summary>
        /// When true, a border will be present around the persona in the border color.
        /// </summary>
        [Parameter]
        public bool ShowBorder { get; set; } = false;
    }
}
