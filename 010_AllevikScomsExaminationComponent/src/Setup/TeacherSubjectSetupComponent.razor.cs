/*
 * Renders one shared list component, handing it this sub-menu's id and URL segments, and looks up
 * its own sub-menu entry when it initializes. It keeps a reference to the child it renders, so
 * that callers can ask it to refresh its teacher-subject data through this component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.StudentProfile;

namespace Allevik.Scoms.Examination.Components.Setup;

public class TeacherSubjectSetupComponent : ComponentBase
{
    [Inject] public JsInteropService JsInteropService { get; set; } = null!;
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string? ApplicationUrl { get; set; }
    [Parameter] public string? MenuUrl { get; set; }
    [Parameter] public short ClassId { get; set; }
    [Parameter] public short SectionId { get; set; }
    public DtoForSubMenus? SubMenu { get; set; }
    public StudentTeacherSubjectComponent? StudentTeacherSubjectComponent { get; set; }
    protected override void OnInitialized()
    {
        // Each segment gets a leading slash before the lookup, so an ApplicationUrl of "exam"
        // becomes "/exam", and a null one becomes "/".
        SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
    }
    public async Task RefreshTeacherSubjectsAsync()
    {
        // The reference is set only after the child has rendered, so a call made before that
        // throws a NullReferenceException.
        await StudentTeacherSubjectComponent!.RefreshTeacherSubjectsAsync().ConfigureAwait(false);
    }
    
    private async Task OnTeacherSubjectAddBtnClickedAsync()
    {
        await StudentTeacherSubjectComponent!.OnTeacherSubjectAddBtnClickedAsync().ConfigureAwait(false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Renders only the shared StudentTeacherSubjectComponent, which shows this sub-menu's
        // actions itself, so the list component owns layout, paging and the buttons.
        builder.OpenComponent<StudentTeacherSubjectComponent>(0);
        // Parameters are matched by name string, so these must match the child's property names
        // exactly.
        builder.AddComponentParameter(1, "SubMenuId", SubMenuId);
        builder.AddComponentParameter(2, "ApplicationUrl", ApplicationUrl);
        builder.AddComponentParameter(3, "MenuUrl", MenuUrl);
        // The reference is stored through this callback when the child is attached, and the
        // forwarding calls above rely on it.
        builder.AddComponentReferenceCapture(12, value =>
        {
            StudentTeacherSubjectComponent = (StudentTeacherSubjectComponent)value;
        });
        builder.CloseComponent();
    }
    
}
