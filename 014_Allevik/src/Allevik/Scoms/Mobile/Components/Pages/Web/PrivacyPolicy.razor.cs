/*
 * Serves the privacy policy page inside AuthLayout, with no [Authorize] attribute, by rendering
 * PrivacyPolicyComponent under a fixed browser title.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Auth.Layout;
using Allevik.Scoms.Shared.Components.PageComponents;

namespace Allevik.Scoms.Mobile.Components.Pages.Web
{
    [Layout(typeof(AuthLayout))]
    [Route("/privacy-policy")]
    public class PrivacyPolicy : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // Uses the same "Allevik Scoms" suffix as the other AuthLayout pages and sets no
            // shared title.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Privacy Policy - Allevik Scoms")));
            builder.CloseComponent();

            builder.OpenComponent<PrivacyPolicyComponent>(3);
            builder.CloseComponent();
        }
    }
}
