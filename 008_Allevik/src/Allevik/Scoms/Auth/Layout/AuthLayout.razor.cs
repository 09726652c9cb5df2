/*
 * Sets the browser title to "Scoms Login" through a PageTitle component, then renders whichever
 * page body is assigned to this layout.
 */
#pragma warning disable 1591

namespace Allevik.Scoms.Auth.Layout
{
    public class AuthLayout : Microsoft.AspNetCore.Components.LayoutComponentBase
    {
        #pragma warning disable 1998
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
__builder2.AddContent(2, "Scoms Login");
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\n\n");
// Body comes from LayoutComponentBase and holds the page that uses this layout. It is rendered
// last, after the title.
__builder.AddContent(4, Body);
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
