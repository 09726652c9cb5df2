/*
 * A Blazor component whose render tree is built by hand: it lists units in a sortable, paginated,
 * searchable grid and opens a side panel to add or edit one unit. On start it resolves its
 * sub-menu, asks the browser for a page size and loads all units. Edits go through
 * ShowUnitPanelAsync, which loads the unit and records its original code and name. While the name
 * is blank or nothing has changed, the panel's submit button stays disabled. Closing the panel
 * with a true status submits the unit, reloads the list and hides the panel; the spinner and panel
 * flags are shared by every handler and read by BuildRenderTree.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.Inventory.Components.Setup;
public class UnitsComponent : ComponentBase
{
    [Inject]
    public IUnitClient UnitClient { get; set; }

    [Inject]
    public IJSRuntime JsRuntime { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    /// <summary>
    /// Full result of GetUnitsAsync, given to the grid as its data source; each refresh replaces
    /// the whole list, and a failed load keeps the previous list.
    /// </summary>
    public List<DtoForUnitTable> Units { get; set; }

    /// <summary>
    /// The unit bound to the panel's text boxes; typing writes straight into it, and in edit mode
    /// it is the copy from GetUnitAsync, not the grid row, so the grid only changes after a
    /// refresh.
    /// </summary>
    public DtoForUnitTable Unit { get; set; }

    /// <summary>
    /// Filled by the grid's reference capture once the grid renders, and used by the search box; it
    /// is not set while the page spinner hides the grid.
    /// </summary>
    public ScomsGridView<DtoForUnitTable> UnitGridView { get; set; }

    public bool ShowPanel { get; set; }

    public string PanelTitle { get; set; }

    public string PrimaryButtonText { get; set; }

    /// <summary>
    /// Set while a submit is in flight so the button cannot send twice; reset to false each time
    /// the panel opens.
    /// </summary>
    public bool DisablePrimaryButton { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    /// <summary>
    /// Trimmed code and name recorded when the panel opens, compared by DisablePrimaryBtn to detect
    /// edits.
    /// </summary>
    public string ExistingUnitName { get; set; }
    public string ExistingUnitCode { get; set; }
    /// <summary>
    /// Returned by the browser-side calculatePageSize function and passed to the grid.
    /// </summary>
    public int PageSize { get; set; }

    public bool ShowPanelSpinner { get; set; }
    public bool ShowSpinner { get; set; } = false;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // If this interop call throws, the catch shows a toast, PageSize stays 0 and
            // RefreshUnitsAsync is skipped, so no units load.
            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
            await RefreshUnitsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    private async Task RefreshUnitsAsync()
    {
        try
        {
            ShowSpinner = true;
            Units = await UnitClient.GetUnitsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // The awaits use ConfigureAwait(false), so the re-render is queued through InvokeAsync
            // onto the component's dispatcher.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// A UnitId above zero selects edit mode. For example, UnitId 5 gives "Update", "Edit Unit" and
    /// a fetch of unit 5. Otherwise the panel shows "Add" with a blank DTO. The panel opens with
    /// its spinner before the fetch.
    /// </summary>
    private async Task ShowUnitPanelAsync(DtoForUnitTable unit)
    {
        try
        {
            ShowPanel = true;
            ShowPanelSpinner = true;
            DisablePrimaryButton = false;
            PrimaryButtonText = unit.UnitId > 0 ? "Update" : "Add";
            PanelTitle = unit.UnitId > 0 ? "Edit Unit" : "Add Unit";
            Unit = unit.UnitId > 0 ? await UnitClient.GetUnitAsync(unit.UnitId).ConfigureAwait(false) : new DtoForUnitTable();
            // For a new unit both values are null, which matches the blank DTO until the user
            // types.
            ExistingUnitCode = Unit?.UnitCode;
            ExistingUnitName = Unit?.UnitName;
        }
        catch (HttpRequestException ex)
        {
            // On a failed fetch the panel is hidden again, so no half-loaded form stays visible.
            ShowPanel = false;
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ShowPanel = false;
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowPanelSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Opens the panel with a fresh DTO; its UnitId picks add or edit as in ShowUnitPanelAsync.
    /// </summary>
    private async Task OnAddBtnClickedAsync()
    {
        await ShowUnitPanelAsync(new DtoForUnitTable()).ConfigureAwait(false);
    }

    private async Task HandlePanelSubmitAsync(bool status)
    {
        // A false status means the panel was dismissed: hide it without submitting.
        if (!status)
        {
            ShowPanel = false;
            return;
        }

        try
        {
            DisablePrimaryButton = true;
            PrimaryButtonText = Unit.UnitId > 0 ? "Updating..." : "Adding...";
            Response response = await UnitClient.SubmitUnitAsync(Unit).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                // The finally block still runs, so a rejected submit closes the panel after the
                // error toast.
                return;
            }

            // The list is reloaded before the success toast; the toast wording again depends on
            // whether UnitId is above zero.
            await RefreshUnitsAsync().ConfigureAwait(false);
            ToastService.ShowSuccess(Unit.UnitId > 0 ? "Unit updated successfully" : "New unit added successfully");
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // The panel closes on success, rejection or exception; DisablePrimaryButton stays true
            // until the next open resets it.
            ShowPanel = false;
        }
    }

    private bool DisablePrimaryBtn()
    {
        // True only when both trimmed name and trimmed code equal the recorded values. For
        // example, recorded "Box" and typed "Box " match, so the button stays disabled; two nulls
        // also compare equal, but null and "" do not.
        return string.Equals(ExistingUnitName?.Trim(), Unit?.UnitName?.Trim(), StringComparison.CurrentCulture) && string.Equals(ExistingUnitCode?.Trim(), Unit?.UnitCode?.Trim(), StringComparison.CurrentCulture);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The spinner replaces only the card and grid; the dialog below is rendered in both
        // branches.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "card mt-1");
            builder.AddAttribute(3, "style", "border-top: 3px solid " + ScomsConfig.ColorPalette?.Primary);
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header py-1 px-2");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center");
            // One button per sub-menu action: ActionService receives the action's Function on
            // click, and its DisableBtn result for the action's Method sets the disabled state.
            if (SubMenu?.Actions != null)
            foreach (DtoForActions action in SubMenu.Actions)
            {
                builder.OpenComponent<ScomsButton>(8);
                builder.AddComponentParameter(9, "Title", action.Title);
                builder.AddComponentParameter(10, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                // Each foreach iteration has its own action variable, so each button's lambda
                // keeps its own action.
                builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(13, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(15, "i");
                    iconBuilder.AddAttribute(16, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            // An empty auto-margin div in the flex row pushes the search box to the far end.
            builder.AddMarkupContent(17, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(20);
            builder.AddComponentParameter(21, "Placeholder", "Search");
            // Each keystroke is passed to the grid's own Search, so filtering happens inside the
            // grid rather than in Units.
            builder.AddComponentParameter(22, "OnInput", EventCallback.Factory.Create<string>(this, (string e) => UnitGridView.Search(e)));
            builder.CloseComponent();
            // Closes, in order, the search wrapper, the flex row, the card header and the card.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ScomsGridView<DtoForUnitTable>>(24);
            builder.AddComponentParameter(25, "DataSource", (IEnumerable<DtoForUnitTable>)Units);
            builder.AddComponentParameter(26, "PageSize", PageSize);
            builder.AddComponentParameter(27, "EnableSorting", true);
            builder.AddComponentParameter(28, "EnablePagination", true);
            builder.AddAttribute(29, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<GridColumns>(30);
                gridBuilder.AddAttribute(31, "ChildContent", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.OpenComponent<GridColumn>(32);
                    columnsBuilder.AddComponentParameter(33, "Heading", "Code");
                    columnsBuilder.AddComponentParameter(34, "Field", "UnitCode");
                    columnsBuilder.CloseComponent();
                    columnsBuilder.OpenComponent<GridColumn>(36);
                    columnsBuilder.AddComponentParameter(37, "Heading", "Name");
                    columnsBuilder.AddComponentParameter(38, "Field", "UnitName");
                    columnsBuilder.CloseComponent();
                    // The edit column appears only when the sub-menu grants Update permission. A
                    // null sub-menu or permission list hides it.
                    if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) ?? false)
                    {
                        columnsBuilder.OpenComponent<GridColumn>(39);
                        columnsBuilder.AddComponentParameter(40, "Heading", "Action");
                        // The grid passes each row as object; the button for that row opens the
                        // panel, which fetches a fresh copy by its UnitId.
                        columnsBuilder.AddAttribute(41, "Template", (RenderFragment<object>)(context => templateBuilder =>
                        {
                            DtoForUnitTable unit = context as DtoForUnitTable;
                            templateBuilder.OpenComponent<ScomsButton>(42);
                            templateBuilder.AddComponentParameter(43, "ButtonClass", "p-0 m-0 border-0 brand-color");
                            templateBuilder.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowUnitPanelAsync(unit)));
                            templateBuilder.AddAttribute(45, "ChildContent", (RenderFragment)(editBuilder =>
                            {
                                editBuilder.AddMarkupContent(46, "<i class=\"fa fa-edit\"></i>");
                            }));
                            templateBuilder.CloseComponent();
                        }));
                        columnsBuilder.CloseComponent();
                    }
                }));
                gridBuilder.CloseComponent();
            }));
            // Captures the rendered grid instance so the search handler can call it.
            builder.AddComponentReferenceCapture(47, value => UnitGridView = (ScomsGridView<DtoForUnitTable>)value);
            builder.CloseComponent();
        }

        // The dialog is always in the tree; ShowPanel alone decides whether it is shown.
        builder.OpenComponent<ScomsDialog>(48);
        builder.AddComponentParameter(49, "ShowAsPanel", true);
        builder.AddComponentParameter(50, "Width", "300px");
        builder.AddComponentParameter(51, "PrimaryButtonText", PrimaryButtonText);
        // Disabled while submitting, while the name is blank or whitespace, or while neither field
        // has changed. For example, editing only the name to "Crate" enables it, even if the code
        // is blank.
        builder.AddComponentParameter(52, "DisablePrimaryButton", DisablePrimaryButton || string.IsNullOrWhiteSpace(Unit?.UnitName) || DisablePrimaryBtn());
        // The dialog reports a bool on close, which HandlePanelSubmitAsync treats as submit or
        // cancel.
        builder.AddComponentParameter(53, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
        builder.AddComponentParameter(54, "ShowDialog", ShowPanel);
        builder.AddAttribute(55, "Title", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(56, PanelTitle);
        }));
        builder.AddAttribute(57, "ChildContent", (RenderFragment)(panelBuilder =>
        {
            // Shown while ShowUnitPanelAsync is fetching, so the text boxes are not built before
            // Unit is loaded.
            if (ShowPanelSpinner)
            {
                panelBuilder.OpenComponent<ScomsSpinner>(58);
                panelBuilder.CloseComponent();
            }
            else
            {
                panelBuilder.OpenElement(60, "div");
                panelBuilder.OpenComponent<ScomsTextBox>(61);
                panelBuilder.AddComponentParameter(62, "Label", "Code");
                panelBuilder.AddComponentParameter(63, "Placeholder", "Code");
                panelBuilder.AddComponentParameter(64, "FloatingLabel", true);
                // Value plus ValueChanged form a manual two-way binding; each change goes through
                // an EventCallback on this component, which re-renders it and re-checks the
                // button's disabled state.
                panelBuilder.AddComponentParameter(65, "Value", Unit.UnitCode);
                panelBuilder.AddComponentParameter(66, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Unit.UnitCode = value));
                panelBuilder.CloseComponent();
                panelBuilder.CloseElement();
                panelBuilder.OpenElement(68, "div");
                panelBuilder.AddAttribute(69, "class", "mt-1");
                panelBuilder.OpenComponent<ScomsTextBox>(70);
                panelBuilder.AddComponentParameter(71, "Label", "Name");
                panelBuilder.AddComponentParameter(72, "Placeholder", "Name");
                panelBuilder.AddComponentParameter(73, "FloatingLabel", true);
                panelBuilder.AddComponentParameter(74, "Value", Unit.UnitName);
                panelBuilder.AddComponentParameter(75, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Unit.UnitName = value));
                panelBuilder.CloseComponent();
                panelBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();
    }
}
