/*
 * Renders a page that lists occupations in a searchable, sortable, paged grid and lets the user
 * add or edit one in a side panel. On initialization it resolves the submenu, settles the page
 * size and loads the list from the occupation client. It also mirrors that list into browser local
 * storage under "occupations". Opening the panel from the add button or a row's edit icon goes
 * through ShowOccupationPanelAsync, which fills the shared Occupation field and the panel labels.
 * Closing the panel calls HandlePanelSubmitAsync, which submits that same field and reloads the
 * list. The header shows either a fixed refresh/add pair or the submenu's configured actions,
 * depending on ShowStaticActions.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;

namespace Allevik.Scoms.Students.Components.Setup;

/// <summary>
/// Builds its markup in code through BuildRenderTree rather than a template, so every element and
/// its sequence number is written out by hand below.
/// </summary>
public class OccupationsComponent : ComponentBase
{
    [Inject] public JsInteropService JsInteropService { get; set; } = null!;
    [Inject] public IOccupationClient OccupationClient { get; set; } = null!;
    [Inject] public ILocalStorageService? LocalStorageService { get; set; }
    [Inject] public IToastService? ToastService { get; set; }

    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string? ApplicationUrl { get; set; }
    [Parameter] public string? MenuUrl { get; set; }
    [Parameter] public string? TenantId { get; set; } = null!;
    [Parameter] public bool ShowStaticActions { get; set; } = false;
    [Parameter] public int? PageSize { get; set; }

    /// <summary>
    /// The record being added or edited, shared by the panel text box, DisablePrimaryBtn and
    /// HandlePanelSubmitAsync; it is replaced each time the panel opens.
    /// </summary>
    public DtoForOccupation Occupation { get; set; } = null!;
    public List<DtoForOccupation> OccupationList { get; set; } = null!;
    /// <summary>
    /// Set by the reference capture in BuildRenderTree, and only once the grid has rendered; the
    /// search box calls Search on it.
    /// </summary>
    ScomsGridView<DtoForOccupation> OccupationGrid = null!;
    public bool ShowSpinner { get; set; } = false;
    public bool ShowPanel { get; set; } = false;
    public string PanelTitle { get; set; } = null!;
    public string PrimaryButtonText { get; set; } = null!;
    /// <summary>
    /// Raised while a submit is in flight so the panel button cannot fire twice; the render ORs it
    /// with DisablePrimaryBtn.
    /// </summary>
    public bool DisablePrimaryButton { get; set; } = false;
    public CYRODEX.Shared.Dtos.Auth.DtoForSubMenus SubMenu { get; set; }
    public bool ShowPanelSpinner { get; set; } = false;
    /// <summary>
    /// Name captured when the panel opens, so an edit can be compared against it to tell whether
    /// anything changed.
    /// </summary>
    public string? ExistingOccupationName { get; set; }
    public string? SearchText { get; set; }

    #region On Load
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // A slash is prepended to both URL segments, e.g. ApplicationUrl "students" becomes
            // "/students". The resulting SubMenu supplies the header actions and the Update
            // permission for the edit icon.
            SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
            // A PageSize passed in by the caller takes priority. Only when it is null is the size
            // taken from the browser through JS interop. The grid later reads PageSize when it has
            // a value, and otherwise keeps its own default.
            PageSize = PageSize ?? await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
            // The refresh sets and clears ShowSpinner itself; the finally below clears it again if
            // an earlier step threw.
            await RefreshOccupationsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService!);
        }
        catch (Exception ex)
        {
            ToastService?.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }
    #endregion

    #region Refresh Occupations
    /// <summary>
    /// Refreshes the list of Occupations by fetching the latest data from the client and updating the local storage.
    /// </summary>
    private async Task RefreshOccupationsAsync()
    {
        try
        {
            ShowSpinner = true;
            // Emptying SearchText clears the bound search box on the next render, because the list
            // is reloaded from scratch.
            SearchText = string.Empty;
            OccupationList = await OccupationClient.GetOccupationsAsync().ConfigureAwait(false);
            // The key is removed before it is written, so afterwards it holds only the freshly
            // fetched list.
            await LocalStorageService!.RemoveItemAsync("occupations").ConfigureAwait(false);
            await LocalStorageService!.SetItemAsync("occupations", OccupationList).ConfigureAwait(false);
            // Queues a re-render so the new list reaches the grid.
            InvokeAsync(StateHasChanged);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService!);
        }
        catch (Exception ex)
        {
            ToastService?.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // Renders again after the spinner flag is cleared, on both the success and error
            // paths, so the grid replaces the spinner.
            InvokeAsync(StateHasChanged);
        }
    }
    #endregion

    #region Add Occupation Button Clicked Event Handler
    /// <summary>
    /// Handles the event when the add button is clicked.
    /// </summary>
    private async Task AddBtnClickedAsync()
    {
        await ShowOccupationPanelAsync(new DtoForOccupation()).ConfigureAwait(false);
    }
    #endregion

    #region Show Occupation Panel
    /// <summary>
    /// Shows the occupation panel for adding or editing an occupation.
    /// </summary>
    /// <param name="occupation">The occupation object.</param>
    private async Task ShowOccupationPanelAsync(DtoForOccupation occupation)
    {
        try
        {
            ShowPanel = true;
            ShowPanelSpinner = true;
            // An ID greater than zero marks an existing record. The add button passes a new
            // DtoForOccupation and gets "Add" unless that ID is above zero.
            PrimaryButtonText = occupation.OccupationID > 0 ? "Update" : "Add";
            PanelTitle = occupation.OccupationID > 0 ? "Edit Occupation" : "Add Occupation";
            // For an edit, the record is fetched again instead of reusing the row object, so
            // typing in the panel does not change the grid row before it is saved.
            Occupation = occupation.OccupationID > 0? await OccupationClient.GetOccupationAsync(occupation.OccupationID).ConfigureAwait(false): new DtoForOccupation();
            DisablePrimaryButton = false;
            // Snapshot of the loaded name, used by DisablePrimaryBtn to detect an unchanged edit.
            ExistingOccupationName = Occupation?.Occupation;
        }
        catch (HttpRequestException ex)
        {
            // The panel is hidden when loading fails so no half-filled form stays open.
            ShowPanel = false;
            HandleException.HttpRequestException(ex, ToastService!);
        }
        catch (Exception ex)
        {
            ShowPanel = false;
            ToastService?.ShowError(ex.Message);
        }
        finally
        {
            // Cleared on every path so the text box replaces the panel spinner.
            ShowPanelSpinner = false;
        }
    }
    #endregion

    #region Disable Primary Button
    /// <summary>
    /// Determines whether the primary button should be disabled based on the occupation name and existing occupation name.
    /// </summary>
    /// <returns>True if the primary button should be disabled; otherwise, false.</returns>
    private bool DisablePrimaryBtn()
    {
        // An empty or whitespace name always disables the button, e.g. "  " returns true.
        if (string.IsNullOrWhiteSpace(Occupation?.Occupation))
        {
            return true;
        }
        // Only edits reach this check. Both sides are trimmed, so an existing "Teacher" retyped as
        // "Teacher " counts as unchanged and stays disabled.
        if (Occupation?.OccupationID > 0 && Occupation?.Occupation.Trim() == ExistingOccupationName.Trim())
            return true;
        return false;
    }
    #endregion

    #region Handle Row Select Event Handler
    /// <summary>
    /// Handles the event when a row is selected.
    /// </summary>
    /// <param name="occupation">The selected occupation.</param>
    private async Task HandleRowSelectAsync(DtoForOccupation occupation)
    {
        await ShowOccupationPanelAsync(occupation).ConfigureAwait(false);
    }
    #endregion
    #region Close panel
    /// <summary>
    /// Handles the event when the panel is submitted.
    /// </summary>
    private async Task HandlePanelSubmitAsync(bool status)
    {
        // A false status closes the panel without submitting anything.
        if (!status)
        {
            ShowPanel = false;
            return;
        }
        try
        {
            DisablePrimaryButton = true;
            // The label shows progress while DisablePrimaryButton blocks a second click.
            PrimaryButtonText = Occupation.OccupationID > 0 ? "Updating..." : "Adding...";
            // The name is trimmed before sending, so "  Nurse " is stored as "Nurse".
            Occupation.Occupation = Occupation?.Occupation?.Trim();
            var response = await OccupationClient.SubmitOccupationAsync(Occupation).ConfigureAwait(false);
            // On a rejected submit the server message is shown and the list is not reloaded; the
            // finally still closes the panel.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            // Reloading makes the grid and the local storage copy include the saved record.
            await RefreshOccupationsAsync().ConfigureAwait(false);
            // The refresh does not replace Occupation, so its ID still tells whether this was an
            // edit or an add when picking the message.
            if (Occupation?.OccupationID > 0)
                ToastService.ShowSuccess("Occupation updated successfully");
            else
                ToastService.ShowSuccess("New Occupation added successfully");
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService!);
        }
        catch (Exception ex)
        {
            ToastService!.ShowError(ex.Message);
        }
        finally
        {
            // The panel closes after every submit attempt, whether it succeeded, was rejected or
            // threw.
            ShowPanel = false;
        }
    }
    #endregion

    #region Render
    /// <summary>
    /// Emits the page title, a header card with actions and search, either the spinner or the grid,
    /// and the dialog panel, in that order. The constant sequence numbers let Blazor match elements
    /// between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Occupations")));
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card mt-1");
        builder.AddAttribute(6, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "card-header py-1 px-2");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "d-flex gap-1 flex-wrap align-items-center");
        // Static mode shows a fixed refresh button and a fixed add button in place of configured
        // actions.
        if (ShowStaticActions)
        {
            builder.OpenComponent<ScomsButton>(11);
            builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(13, "Title", "Refresh Occupations");
            builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshOccupationsAsync));
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(16, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(18);
            builder.AddComponentParameter(19, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(20, "Title", "Add Occupation");
            builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddBtnClickedAsync));
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(23, "<i class=\"fa fa-plus\"></i>")));
            builder.CloseComponent();
        }
        else
        {
            // One button is rendered per configured action, and a null SubMenu or Actions renders
            // none. ActionService handles the click and the disabled state, given this component
            // and the action's Function or Method.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(24);
                builder.AddComponentParameter(25, "Title", action?.Title);
                builder.AddComponentParameter(26, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(27, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(29, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(30, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(31, "i");
                    content.AddAttribute(32, "class", action?.Icon);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
        }
        builder.AddMarkupContent(33, "<div class=\"mx-auto\"></div>");
        builder.OpenComponent<ScomsTextBox>(34);
        builder.AddComponentParameter(35, "Width", "200px");
        builder.AddComponentParameter(36, "Placeholder", "Search");
        // Each keystroke is forwarded to the grid's Search; this relies on OccupationGrid having
        // been captured by an earlier grid render.
        builder.AddComponentParameter(37, "OnInput", EventCallback.Factory.Create<string>(this, (Action<string>)(text => OccupationGrid.Search(text))));
        builder.AddComponentParameter(38, "Value", SearchText);
        // Keeps SearchText in step with the box so a re-render does not revert it, and so
        // RefreshOccupationsAsync can clear it.
        builder.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // While loading, the grid is taken out of the tree and the spinner shown; the grid is
        // rebuilt afterwards and captured again.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(40);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ScomsGridView<DtoForOccupation>>(41);
            // The cast passes the list as the IEnumerable type that the grid's DataSource
            // parameter takes.
            builder.AddComponentParameter(42, "DataSource", (IEnumerable<DtoForOccupation>)OccupationList);
            // Without a page size the parameter is left out entirely, so the grid falls back to
            // its own default.
            if (PageSize.HasValue)
                builder.AddComponentParameter(43, "PageSize", PageSize.Value);
            builder.AddComponentParameter(44, "EnablePagination", true);
            builder.AddComponentParameter(45, "EnableSorting", true);
            builder.AddAttribute(46, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<GridColumns>(47);
                grid.AddAttribute(48, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(49);
                    columns.AddComponentParameter(50, "Field", "Occupation");
                    columns.AddComponentParameter(51, "Heading", "Occupation");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(53);
                    columns.AddComponentParameter(54, "Heading", "Action");
                    // The template receives each row as object, so it is cast back to
                    // DtoForOccupation for the click handler.
                    columns.AddAttribute(55, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        var occupation = context as DtoForOccupation;
                        // The edit icon appears only when the submenu grants Update or static
                        // actions are shown; otherwise the cell stays empty.
                        if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true || ShowStaticActions)
                        {
                            cell.OpenElement(56, "i");
                            cell.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleRowSelectAsync(occupation)));
                            cell.AddAttribute(58, "class", "fa-regular fa-pen-to-square");
                            cell.CloseElement();
                        }
                    }));
                    columns.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            // Stores the grid instance so the search box can call it directly.
            builder.AddComponentReferenceCapture(59, value => OccupationGrid = (ScomsGridView<DtoForOccupation>)value);
            builder.CloseComponent();
        }

        builder.OpenComponent<ScomsDialog>(60);
        builder.AddComponentParameter(61, "ShowAsPanel", true);
        builder.AddComponentParameter(62, "Width", "300px");
        builder.AddComponentParameter(63, "PrimaryButtonText", PrimaryButtonText);
        // Recomputed on every render, so the button enables or disables as the user types as well
        // as during a submit.
        builder.AddComponentParameter(64, "DisablePrimaryButton", DisablePrimaryButton || DisablePrimaryBtn());
        builder.AddComponentParameter(65, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
        // ShowPanel alone controls whether the panel is open; it is set by the open, close and
        // submit handlers.
        builder.AddComponentParameter(66, "ShowDialog", ShowPanel);
        builder.AddAttribute(67, "Title", (RenderFragment)(title => title.AddContent(68, PanelTitle)));
        builder.AddAttribute(69, "ChildContent", (RenderFragment)(panel =>
        {
            if (ShowPanelSpinner)
            {
                panel.OpenComponent<ScomsSpinner>(70);
                panel.CloseComponent();
            }
            else
            {
                panel.OpenComponent<ScomsTextBox>(71);
                panel.AddComponentParameter(72, "FloatingLabel", true);
                panel.AddComponentParameter(73, "Label", "Occupation");
                panel.AddComponentParameter(74, "Placeholder", "Occupation");
                panel.AddComponentParameter(75, "AlphabetsOnly", true);
                panel.AddComponentParameter(76, "EnableRequiredSymbol", true);
                // Reads Occupation directly, which ShowOccupationPanelAsync has set before the
                // panel spinner is cleared.
                panel.AddComponentParameter(77, "Value", Occupation.Occupation);
                // Typed text is written straight into the shared Occupation, which both validation
                // and submit read.
                panel.AddComponentParameter(78, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Occupation.Occupation = value));
                panel.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }
    #endregion
}
