/*
 * Shows the signed-in user's own profile by rendering UserProfileComponent with no parameters,
 * after setting the shared title to "My Profile".
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Mobile.Components.Component;
using Allevik.Scoms.Mobile.State;

namespace Allevik.Scoms.Mobile.Components.Pages
{
    [Authorize]
    [Route("/profile")]
    public class UserProfile : ComponentBase
    {
        [Inject]
        public SetTitleState TitleState { get; set; } = default!;

        protected override void OnInitialized()
        {
            this.TitleState.SetTitle("My Profile");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The browser title says "Profile" while the shared title set above says "My Profile".
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Profile - Allevik Quabetec")));
            builder.CloseComponent();

            builder.OpenComponent<UserProfileComponent>(3);
            builder.CloseComponent();
        }
    }
}
