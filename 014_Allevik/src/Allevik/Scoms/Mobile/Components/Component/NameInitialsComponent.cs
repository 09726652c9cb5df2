/*
 * Renders the given initials as text inside a circle built from a nested div, p and span, each
 * styled by its class.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Allevik.Scoms.Mobile.Components.Component
{
    public class NameInitialsComponent: ComponentBase
    {
        [Parameter]
        public string Initials { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "circle");
            // Added with no value, this emits a bare marker attribute. It is repeated on all three
            // elements so style rules that select on it match each level.
            builder.AddAttribute(2, "b-wqrrc5t9yj");
            builder.OpenElement(3, "p");
            builder.AddAttribute(4, "class", "circle-inner");
            builder.AddAttribute(5, "b-wqrrc5t9yj");
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "name-initials-font-size");
            builder.AddAttribute(8, "b-wqrrc5t9yj");
            // Added as text, so the initials are HTML-encoded rather than parsed as markup.
            builder.AddContent(9, Initials);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
