/*
 * Renders a static 403 page as a single markup block: a centred Bootstrap flex column with an
 * apology asking the user to contact the administrator, a large 403 heading and a button linking
 * to the root path.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Allevik.Scoms.Mobile.Components.Component.Redirection;

public class NoPermissionComponent : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0,
            "<div class=\"d-flex justify-content-center align-items-center flex-column gap-1\">" +
            "<p class=\"mt-2\" style=\"font-size: 1rem!important;\">Sorry, you don't have permission to access this page. Please contact to administrator</p>\n    " +
            "<h1 style=\"font-size: 10rem!important;\">403</h1>\n    " +
            "<a href=\"/\" class=\"btn btn-primary\">Back to Home</a></div>");
    }
}
