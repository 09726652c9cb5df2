/*
 * Shows one student profile submenu to a signed-in user: it finds the submenu under the "students"
 * application and "studentProfile" main menu by the GUID in the route, stores its display name as
 * the shared title, and renders StudentSubMenuComponent with the office, student, submenu and year
 * ids.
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
    [Route("/submenudetails/{StudentId:int}/{SubMenuId:guid}/{OfficeId:int}/{YearId:int}")]

    public class StudentProfileSubMenu : ComponentBase
    {
        #region Parameters
        [Parameter]
        public int StudentId { get; set; }

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public int OfficeId { get; set; }

        [Parameter]
        public int YearId { get; set; }
        #endregion

        #region Injected Parameters
        [Inject]
        public SetTitleState TitleState { get; set; } = default!;
        #endregion 

        #region Lifecycle Hooks
        protected override void OnInitialized()
        {
            var applicationUrl = MenuService.GetApplicationUrl("students");
            var mainMenuUrl = MenuService.GetMainMenuUrl("students", "studentProfile");

            // The application and main menu URLs are resolved first and passed along with the id,
            // the same lookup the staff submenu page makes with "hr" keys.
            var subMenu = MenuService.GetSubMenu(applicationUrl, mainMenuUrl, SubMenuId);

            this.TitleState.SetTitle(subMenu.DisplayName);
        }
        #endregion

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                // The browser title reads back the display name set in OnInitialized, which runs
                // before the first render.
                title.AddContent(2, TitleState.GetTitle());
                title.AddContent(3, " - Allevik Quabetec");
            }));
            builder.CloseComponent();

            builder.OpenComponent<StudentSubMenuComponent>(4);
            builder.AddComponentParameter(5, "OfficeId", OfficeId);
            builder.AddComponentParameter(6, "StudentId", StudentId);
            builder.AddComponentParameter(7, "SubMenuid", SubMenuId);
            builder.AddComponentParameter(8, "YearId", YearId);
            builder.CloseComponent();
        }
    }
}
