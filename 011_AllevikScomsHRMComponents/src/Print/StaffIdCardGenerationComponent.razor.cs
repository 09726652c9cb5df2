/*
 * Looks up the sub-menu for this page from its route parameters, then hands each toolbar action
 * (refresh, ID card generation, PDF and Excel export, export-button state) to the
 * EmployeesComponent instance. That reference starts null and must be assigned before any action
 * method runs.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.HRM.Components.Employees;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.HRM.Components.Print;

public partial class StaffIdCardGenerationComponent : ComponentBase
{
    [Inject] public IToastService ToastService { get; set; } = null!;

    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; } = null!;
    [Parameter] public string MenuUrl { get; set; } = null!;

    public DtoForSubMenus? SubMenu { get; set; }

    public EmployeesComponent EmployeesComponent { get; set; } = null!;

    /********************************** Overrides And Events ********************************************/
    /// <inheritdoc />
    protected override void OnInitialized()
    {
        // A leading slash is added to both URL parts, so ApplicationUrl "hrm" and MenuUrl "print"
        // are looked up as "/hrm" and "/print".
        SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
    }

    /******************************* Methods ******************************/
    private async Task RefreshEmployeesAsync()
    {
        await EmployeesComponent.RefreshEmployeesAsync().ConfigureAwait(false);
    }

    private async Task GenerateIdCardsAsync()
    {
        await EmployeesComponent.GenerateIdCardsAsync().ConfigureAwait(false);
    }

    private async Task ExportToPdfAsync()
    {
        await EmployeesComponent.ExportToPdfAsync().ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        await EmployeesComponent.ExportToExcelAsync().ConfigureAwait(false);
    }
    /// <summary>
    /// The export buttons' disabled state is whatever EmployeesComponent reports, with no local
    /// state kept here.
    /// </summary>
    private bool DisableExportBtn()
    {
        return EmployeesComponent.DisableExportBtn();
    }
}
