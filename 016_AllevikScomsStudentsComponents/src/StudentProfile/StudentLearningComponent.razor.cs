/*
 * Renders one ScomsDocumentationComponent for a student's learning view, forwarding this
 * component's parameters and fixing the other settings. Callers can change only the forwarded
 * values.
 */
using Allevik.Scoms.Documentation.Components;
using Microsoft.AspNetCore.Components;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public class StudentLearningComponent : ComponentBase
{
    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }
    [Parameter]
    public string MenuUrl { get; set; }
    [Parameter]
    public int ClassId { get; set; }

    [Parameter]
    public string ContentMaxHeight { get; set; }

    [Parameter]
    public string ChapterMaxWidth { get; set; }

    /// <summary>
    /// Defaults to true when the parent does not set it, and is forwarded unchanged.
    /// </summary>
    [Parameter]
    public bool ContentDialogAsPanel { get; set; } = true;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Sequence numbers 0 to 10 let the renderer match frames across renders, so each must stay
        // a unique, unchanging constant.
        __builder.OpenComponent<ScomsDocumentationComponent>(0);
        __builder.AddComponentParameter(1, "ContentMaxHeight", this.ContentMaxHeight);
        __builder.AddComponentParameter(2, "ChapterMaxHeight", this.ChapterMaxWidth);
        // ForProfile, IsLms and EnableEditingMode are hard-coded, so every instance renders in
        // profile and LMS mode with editing off.
        __builder.AddComponentParameter(3, "ForProfile", true);
        __builder.AddComponentParameter(4, "IsLms", true);
        __builder.AddComponentParameter(5, "ClassId", this.ClassId);
        __builder.AddComponentParameter(6, "EnableEditingMode", false);
        __builder.AddComponentParameter(7, "ContentDialogAsPanel", this.ContentDialogAsPanel);
        __builder.AddComponentParameter(8, "ApplicationUrl", this.ApplicationUrl);
        __builder.AddComponentParameter(9, "MenuUrl", this.MenuUrl);
        __builder.AddComponentParameter(10, "SubMenuId", this.SubMenuId);
        __builder.CloseComponent();
    }
}
