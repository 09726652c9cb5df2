/*
 * Wraps ChildContent in a horizontally scrolling div and an inner "genealogy-tree" div. The tree
 * diagram's connector hover selectors begin with ".genealogy-tree", so those rules only match
 * trees placed inside this wrapper.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace CYRODEX.UI.Components.Components.TreeDiagram
{
    public class CYRODEXTreeDiagramWrapper : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "body genealogy-body");
            builder.AddAttribute(2, "style", "overflow-x:scroll");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "genealogy-tree");
            builder.AddContent(5, ChildContent);
            builder.CloseElement();
            builder.CloseElement();
        }
   }
}
