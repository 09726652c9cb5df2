/*
 * Shows an image thumbnail that opens a larger centered copy of the same image while the pointer
 * is over it. The hover handlers set a private flag, and each render emits the popup only while
 * that flag is set. A style element written on every render holds the popup rules and the
 * thumbnail's size and corner radius, scoped by a class that is unique to each instance.
 */
namespace Allevik.Scoms.Shared.Components.ImagePopup
{
    using System;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;

    public class ImagePopup : ComponentBase
    {
        [Parameter]
        public string? ImageWidth { get; set; } = "100%";
        [Parameter]
        public string? ImageHeight { get; set; } = "auto";
        [Parameter]
        public string? ImageUrl { get; set; }

        [Parameter]
        public string? ImageRadius{ get; set; }

        private bool ShowPopup { get; set; }

        /// <summary>
        /// The random suffix gives each instance its own class, so its width, height and radius
        /// rules affect only its own thumbnail even when several popups share a page.
        /// </summary>
        private string InstanceClass { get; } = "pp-img-" + Guid.NewGuid().ToString("N");

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Thumbnail that opens the popup while hovered
            builder.OpenElement(0, "img");
            // Entering sets the flag and leaving clears it; the event callback then re-renders the
            // component, which adds or removes the popup below.
            builder.AddAttribute(1, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowPopup = true));
            builder.AddAttribute(2, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowPopup = false));
            builder.AddAttribute(3, "src", ImageUrl);
            builder.AddAttribute(4, "alt", "");
            builder.AddAttribute(5, "class", "pp-img " + InstanceClass);
            builder.CloseElement();

            // The popup is fixed at the center of the viewport, 300px wide, so it shows in the
            // same place wherever the thumbnail is.
            if (ShowPopup)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "popup");
                builder.OpenElement(8, "img");
                builder.AddAttribute(9, "src", ImageUrl);
                builder.AddAttribute(10, "alt");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(11, "style");
            builder.AddMarkupContent(12,
                "\n        .popup {\n            position: fixed;\n            top: 50%;\n            left: 50%;\n            transform: translate(-50%, -50%);\n" +
                "            z-index: 9999;\n            background-color: rgba(255, 255, 255, 0.9);\n            border-radius: 5px;\n            padding: 10px;\n" +
                "            width: 300px;\n            height: auto;\n            box-shadow: 0 0 10px rgba(0, 0, 0, 0.2);\n        }\n        \n" +
                "        .popup img {\n            width: 100%;\n        }\n\n    .pp-img." + InstanceClass + "{\n        width: ");
            // The parameter values are inserted as text between the literal CSS pieces; a null
            // ImageRadius leaves an empty border-radius declaration.
            builder.AddContent(13, ImageWidth);
            builder.AddMarkupContent(14, ";\n        height: ");
            builder.AddContent(15, ImageHeight);
            builder.AddMarkupContent(16, ";\n        border-radius: ");
            builder.AddContent(17, ImageRadius);
            builder.AddMarkupContent(18, ";\n        object-fit: cover;\n        object-position: center;\n    }\n");
            builder.CloseElement();
        }
    }
}
