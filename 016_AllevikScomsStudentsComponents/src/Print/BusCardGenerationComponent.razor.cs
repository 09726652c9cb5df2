/*
 * Hosts a transportation students report and fills its action area with buttons built from the
 * current submenu. The submenu is looked up once on initialization, and its permissions and action
 * list drive what is rendered. Each button hands its click and disabled state to ActionService,
 * passing this component along with the action's function or method name. The private methods
 * forward to the report instance captured during rendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CYRODEX.UI.Components.Interface;

namespace Allevik.Scoms.Students.Components.Print;

public class BusCardGenerationComponent : ComponentBase
{

    [Inject] public IToastService ToastService { get; set; }
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    public TransportationStudentsReport TransportationStudentsReport { get; set; }
    protected override void OnInitialized()
    {
        // A leading slash is added to both URL segments before the lookup; a null result still
        // renders, giving no buttons and no card generation.
        SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
    }

    private async Task RefreshStudentInfoesAsync()
    {
        // The report reference is assigned by the capture in BuildRenderTree, so it exists only
        // after the report has rendered.
        await TransportationStudentsReport.RefreshTransportationStudentsListAsync().ConfigureAwait(false);
    }

    private async Task ExportToPdfAsync()
    {
        await TransportationStudentsReport.ExportToPdfAsync().ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        await TransportationStudentsReport.ExportToExcelAsync().ConfigureAwait(false);
    }

    private bool DisableExportButton()
    {
        return TransportationStudentsReport.DisableExportBtn();
    }

    private async Task GenerateBusCardsAsync()
    {
        await TransportationStudentsReport.GenerateBusCardsAsync().ConfigureAwait(false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TransportationStudentsReport>(0);
        // Comparing with true turns a null submenu or permission list into false, so generation is
        // enabled only when Print is listed.
        builder.AddComponentParameter(1, "EnableBusCardGeneration",
            SubMenu?.OperationPermissions?.Contains(PermissionType.Print) == true);
        builder.AddAttribute(2, "ActionTemplate", (RenderFragment)(actionBuilder =>
        {
            // The empty-list fallback renders no buttons when the submenu or its actions are
            // missing.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                // Sequence numbers stay fixed per source position, as Blazor's diffing expects,
                // even when repeated inside the loop.
                actionBuilder.OpenComponent<ScomsButton>(3);
                actionBuilder.AddComponentParameter(4, "Title", action.Title);
                actionBuilder.AddComponentParameter(5, "ButtonClass", action.ButtonClass);
                actionBuilder.AddComponentParameter(6, "TooltipPosition", TooltipPosition.Bottom);
                actionBuilder.AddComponentParameter(7, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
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
        builder.AddComponentReferenceCapture(12, value => TransportationStudentsReport = (TransportationStudentsReport)value);
        builder.CloseComponent();
    }
}
