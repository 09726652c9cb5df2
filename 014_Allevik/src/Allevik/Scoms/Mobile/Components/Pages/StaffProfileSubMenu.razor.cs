/*
 * Shows a staff profile submenu to a signed-in user: it looks up the submenu under the "hr"
 * application and "staffProfile" main menu by its id, uses its display name as the shared title,
 * and renders StaffSubMenuComponent for that id.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Mobile.Components.Component;
using Allevik.Scoms.Mobile.State;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Mobile.Components.Pages
{
    [Authorize]

    public class StaffProfileSubMenu : ComponentBase
    {
        #region Parameters
        [Parameter]
        public string SubMenuId { get; set; } = default!;
        #endregion

        #region Injected Parameters
        [Inject]
        public SetTitleState TitleState { get; set; } = default!;
        #endregion 

        #region Lifecycle Hooks
        protected override void OnInitialized()
        {
            var applicationUrl = MenuService.GetApplicationUrl("hr");
            var mainMenuUrl = MenuService.GetMainMenuUrl("hr", "staffProfile");

            // SubMenuId is a string, so Guid.Parse throws FormatException here when it is not a
            // valid GUID; when no submenu matches, null is passed to SetTitle.
            var subMenu = MenuService.GetSubMenu(applicationUrl, mainMenuUrl, Guid.Parse(SubMenuId));

            this.TitleState.SetTitle(subMenu?.DisplayName!);
        }
        #endregion

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                // The browser title reads back what OnInitialized stored, since that hook runs
                // before this first render.
                title.AddContent(2, TitleState.GetTitle());
                title.AddContent(3, " - Allevik Quabetec");
            }));
            builder.CloseComponent();

            builder.OpenComponent<StaffSubMenuComponent>(4);
            builder.AddComponentParameter(5, "SubMenuId", SubMenuId);
            builder.CloseComponent();
        }
    }
}
