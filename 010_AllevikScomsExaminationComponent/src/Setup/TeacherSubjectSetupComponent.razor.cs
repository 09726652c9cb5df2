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
        SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
    }
    public async Task RefreshTeacherSubjectsAsync()
    {
        await StudentTeacherSubjectComponent!.RefreshTeacherSubjectsAsync().ConfigureAwait(false);
    }
    
    private async Task OnTeacherSubjectAddBtnClickedAsync()
    {
        await StudentTeacherSubjectComponent!.OnTeacherSubjectAddBtnClickedAsync().ConfigureAwait(false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Renders only the shared StudentTeacherSubjectComponent. The action column and its
        // buttons are passed in as parameters, so the list component owns layout and paging.
        builder.OpenComponent<StudentTeacherSubjectComponent>(0);
        // The action column shows only when the submenu grants Create. A missing submenu or null
        // permission list hides it.
        builder.AddComponentParameter(1, "ShowActionColumn", SubMenu?.OperationPermissions?.Contains(PermissionType.Create) ?? false);
        builder.AddAttribute(2, "ActionTemplate", (RenderFragment)(actionBuilder =>
        {
            // A null submenu or null action list yields no buttons rather than an exception.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                // Sequence numbers stay fixed inside the loop so Blazor diffs each button by
                // position. Reordering configured actions changes which button instance is reused.
                actionBuilder.OpenComponent<ScomsButton>(3);
                actionBuilder.AddComponentParameter(4, "ButtonClass", action?.ButtonClass);
                actionBuilder.AddComponentParameter(5, "TooltipPosition", TooltipPosition.Top);
                actionBuilder.AddComponentParameter(6, "Title", action?.Title);
                // The action is captured per iteration, so each button dispatches its own Function
                // through ActionService.
                actionBuilder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => ActionService.HandleActionClick(this, action?.Function))));
                actionBuilder.AddComponentParameter(8, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                actionBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(10, "i");
                    contentBuilder.AddAttribute(11, "class", action?.Icon);
                    contentBuilder.CloseElement();
                }));
                actionBuilder.CloseComponent();
            }
        }));
        // The reference is set only after the child renders. RefreshTeacherSubjectsAsync and the
        // add handler throw if called before the first render.
        builder.AddComponentReferenceCapture(12, value =>
        {
            StudentTeacherSubjectComponent = (StudentTeacherSubjectComponent)value;
        });
        builder.CloseComponent();
    }
    
}
