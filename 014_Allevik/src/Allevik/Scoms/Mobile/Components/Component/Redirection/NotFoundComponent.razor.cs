/*
 * Renders a static not-found page as a single markup block: a centred Bootstrap flex column with
 * an apology, the /images/404.png picture fixed at 450px high and a button back to the root path.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Allevik.Scoms.Mobile.Components.Component.Redirection;

public class NotFoundComponent : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0,
            "<div class=\"d-flex justify-content-center align-items-center flex-column gap-1\">" +
            "<p class=\"mt-2\" style=\"font-size: 1rem!important;\">Sorry, page not found !!!</p>\n    " +
            "<img src=\"/images/404.png\" alt=\"not found\" class=\"img-fluid\" style=\"height: 450px\">\n    " +
            "<a href=\"/\" class=\"btn btn-primary\">Back to Home</a></div>");
    }
}
