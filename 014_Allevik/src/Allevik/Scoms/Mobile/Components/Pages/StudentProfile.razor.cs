/*
 * Opens a student's profile for a signed-in user, setting the shared title from the student name
 * in the route and rendering StudentProfileComponent with the student, office and year ids.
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
    [Route("/action/{StudentId:int}/{StudentName}/{OfficeId:int}/{YearId:int}")]
    public class StudentProfile : ComponentBase
    {
        #region Parameters
        [Parameter]
        public int StudentId { get; set; }

        [Parameter]
        public string StudentName { get; set; } = default!;

        [Parameter]
        public int OfficeId { get; set; }

        [Parameter]
        public int YearId { get; set; }
        #endregion

        #region Injected Properties
        [Inject]
        public SetTitleState TitleState { get; set; } = default!;
        #endregion

        #region Lifecycle Hooks
        protected override void OnInitialized()
        {
            // A StudentName of "A" gives the title "A's Profile"; the escaped quote is just an
            // apostrophe.
            this.TitleState.SetTitle($"{StudentName}\'s Profile");
        }
        #endregion

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                // The browser title is built again from StudentName rather than read from
                // TitleState, so the two match only while both format strings do.
                title.AddContent(2, $"{StudentName}\'s Profile");
                title.AddContent(3, " - Allevik Quabetec");
            }));
            builder.CloseComponent();

            builder.OpenComponent<StudentProfileComponent>(4);
            builder.AddComponentParameter(5, "YearId", YearId);
            builder.AddComponentParameter(6, "StudentId", StudentId);
            builder.AddComponentParameter(7, "OfficeId", OfficeId);
            builder.CloseComponent();
        }
    }
}
