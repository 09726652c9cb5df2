/*
 * Serves the public contact page inside AuthLayout, with no [Authorize] attribute, by rendering
 * ContactUsComponent under a fixed browser title.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Auth.Layout;
using Allevik.Scoms.Shared.Components.PageComponents;

namespace Allevik.Scoms.Mobile.Components.Pages.Web
{
    [Layout(typeof(AuthLayout))]
    [Route("/contact-us")]

    public class ContactUs : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Browser title uses the "Allevik Scoms" suffix, not the one used by signed-in pages.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Contact Us - Allevik Scoms")));
            builder.CloseComponent();

            // Unlike the signed-in pages, this page injects no SetTitleState and sets no shared
            // title.
            builder.OpenComponent<ContactUsComponent>(3);
            builder.CloseComponent();
        }
    }
}
