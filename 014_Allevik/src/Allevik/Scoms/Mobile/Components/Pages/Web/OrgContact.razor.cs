/*
 * Serves the organization contact page inside AuthLayout, with no [Authorize] attribute, by
 * rendering OrgContactComponent under a fixed browser title.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Auth.Layout;
using Allevik.Scoms.Shared.Components.PageComponents;

namespace Allevik.Scoms.Mobile.Components.Pages.Web
{
    [Layout(typeof(AuthLayout))]
    [Route("/org-contact")]
    public class OrgContact : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // Uses the same "Allevik Scoms" suffix as the other AuthLayout pages and sets no
            // shared title.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Organization Contact - Allevik Scoms")));
            builder.CloseComponent();

            builder.OpenComponent<OrgContactComponent>(3);
            builder.CloseComponent();
        }
    }
}
