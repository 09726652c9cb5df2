/*
 * Routes a signed-in user to the marks entry screen, sets the shared title and renders
 * MarksEntryComponent with the route values and three change callbacks. Each callback gets the
 * edited DtoForStudentsMark and, after a short delay on the renderer's dispatcher, clears one
 * field of it (theory mark, practical mark or grade) and re-renders. The export action is switched
 * off for this page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Examination.Components.MarksEntry;
using Allevik.Scoms.Mobile.State;

namespace Allevik.Scoms.Mobile.Components.Pages
{
    [Authorize]
    [Route("/MarksEntry/{ApplicationUrl}/{MainMenuUrl}/{SubMenuId}")]

    public class MarksEntry : ComponentBase
    {
        [Inject]
        public SetTitleState TitleState { get; set; } = default!;

        [Parameter]
        public string ApplicationUrl { get; set; }

        [Parameter]
        public string MainMenuUrl {  get; set; } 

        [Parameter]
        public string SubMenuId {  get; set; }

        protected override void OnInitialized()
        {
            this.TitleState.SetTitle("Marks Entry");
        }

        private void ThMarksChanged(DtoForStudentsMark mark)
        {
            // The reset is posted to the renderer's dispatcher and delayed briefly so it runs after the
            // child's own input handling, letting the zero be applied and re-rendered instead of
            // being overwritten.
            InvokeAsync(async () =>
            {
                await Task.Delay(10);
                mark.TheoryMark = 0;
                StateHasChanged();
            });
        }

        /// <summary>
        /// Same delayed reset as ThMarksChanged, applied to PracticalMark.
        /// </summary>
        private void PrMarksChanged(DtoForStudentsMark mark)
        {
            InvokeAsync(async () =>
            {
                await Task.Delay(10);
                mark.PracticalMark = 0;
                StateHasChanged();
            });
        }

        /// <summary>
        /// Same delayed reset, but Grade is cleared to an empty string instead of a number being
        /// zeroed.
        /// </summary>
        private void GradeChanged(DtoForStudentsMark mark)
        {
            InvokeAsync(async () =>
            {
                await Task.Delay(10);
                mark.Grade = string.Empty;
                StateHasChanged();
            });
        }

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can diff the tree between renders;
        /// keep them unique and stable when adding parameters.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Marks Entry - Allevik Quabetec")));
            builder.CloseComponent();

            builder.OpenComponent<MarksEntryComponent>(3);
            // Creating the callback with this as receiver makes the child's invocation re-render
            // this page after the handler returns.
            builder.AddComponentParameter(4, "OnPrMarksInputChanged", EventCallback.Factory.Create<DtoForStudentsMark>(this, PrMarksChanged));
            builder.AddComponentParameter(5, "OnGradeInputChanged", EventCallback.Factory.Create<DtoForStudentsMark>(this, GradeChanged));
            builder.AddComponentParameter(6, "OnThMarksInputChanged", EventCallback.Factory.Create<DtoForStudentsMark>(this, ThMarksChanged));
            builder.AddComponentParameter(7, "ShowExportAction", false);
            builder.AddComponentParameter(8, "ApplicationUrl", ApplicationUrl);
            builder.AddComponentParameter(9, "MenuUrl", MainMenuUrl);
            // Guid.Parse runs on every render and throws FormatException when the route segment is
            // not a valid GUID, for example "abc".
            builder.AddComponentParameter(10, "SubMenuId", Guid.Parse(SubMenuId));
            builder.CloseComponent();
        }
    }
}
