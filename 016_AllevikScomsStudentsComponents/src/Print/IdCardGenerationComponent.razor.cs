/*
 * Loads this screen's submenu when the component initializes, then hands refresh, ID card
 * generation, PDF and Excel export, and the export button's disabled state to a child
 * bulk-modification component. This class holds no student data or export logic of its own.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.Setup;

namespace Allevik.Scoms.Students.Components.Print;

public partial class IdCardGenerationComponent
{
  [Inject]
  public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; }

  [Parameter]
  public Guid SubMenuId { get; set; }

  [Parameter]
  public string ApplicationUrl { get; set; }

  [Parameter]
  public string MenuUrl { get; set; }

  public DtoForSubMenus SubMenu { get; set; }
  public bool ShowSpinner { get; set; }
  /// <summary>
  /// Every action method below calls through this reference, so it must be set before any of them
  /// runs.
  /// </summary>
  public StudentBulkModificationComponent StudentBulkModificationComponent { get; set; }

  protected override void OnInitialized()
  {
    // Both URL segments get a leading slash, so an ApplicationUrl of "students" is looked up as
    // "/students".
    SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
  }

  private async Task RefreshStudentInfoesAsync()
  {
    await StudentBulkModificationComponent.RefreshStudentInfoesAsync().ConfigureAwait(false);
  }

  private async Task GenerateIdCardsAsync()
  {
    await StudentBulkModificationComponent.GenerateIdCardsAsync().ConfigureAwait(false);
  }

  private async Task ExportToPdfAsync()
  {
    await StudentBulkModificationComponent.ExportToPdfAsync().ConfigureAwait(false);
  }

  private async Task ExportToExcelAsync()
  {
    await StudentBulkModificationComponent.ExportToExcelAsync().ConfigureAwait(false);
  }

  private bool DisableExportButton()
  {
    return StudentBulkModificationComponent.DisableExportButton();
  }
}
