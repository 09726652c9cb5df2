/*
 * Lists item types in a sortable, paged grid and lets the user add or edit one in a side panel. On
 * start it resolves the submenu from MenuService, reads a page size through JS interop and loads
 * the list into ItemsTypes. The grid's edit buttons and OnAddBtnClickedAsync both open the panel
 * through ShowItemTypePanelAsync, which loads a record (or a blank one) into ItemsType. The
 * dialog's close callback either just hides the panel or submits ItemsType and reloads the list.
 * The render tree is built by hand: ShowSpinner swaps the whole card for a spinner, while the
 * dialog is emitted on every render.
 */
using System.Net.Http;
using Allevik.Scoms.Shared.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;

namespace Allevik.Scoms.Inventory.Components.Setup;

public class ItemsTypeComponent : ComponentBase
{
    /// <summary>
    /// Injected services are declared nullable, but the methods dereference them with the
    /// null-forgiving operator and so expect injection to have filled them.
    /// </summary>
    [Inject]
    public IItemsTypeClient? ItemsTypeClient { get; set; }

    [Inject]
    public JsInteropService? JsInteropService { get; set; }

    [Inject]
    public IToastService? ToastService { get; set; }
    [Parameter]
    public Guid SubMenuId { get; set; }
    [Parameter]
    public string? ApplicationUrl { get; set; }
    [Parameter]
    public string? MenuUrl { get; set; }

    /// <summary>
    /// Stays null until the first load succeeds; it is handed to the grid as its DataSource on
    /// every render.
    /// </summary>
    private IEnumerable<DtoForItemsType>? ItemsTypes { get; set; }
    /// <summary>
    /// The record bound to the panel's text box. It starts as an empty instance so the panel
    /// content has an object to read before any record is loaded.
    /// </summary>
    private DtoForItemsType? ItemsType { get; set; } = new();
    private bool ShowSpinner { get; set; }
    private bool ShowPanel { get; set; }
    private string? PanelTitle { get; set; }
    /// <summary>
    /// Set while a submit is in flight and reset when the panel is next opened; the dialog reads it
    /// only through DisablePrimaryBtn.
    /// </summary>
    private bool DisablePrimaryButton { get; set; }
    /// <summary>
    /// Filled by the reference capture on the grid, so it stays null while the spinner replaces the
    /// grid; the search box calls through it.
    /// </summary>
    private Allevik.Scoms.Shared.Components.Grid.ScomsGridView<DtoForItemsType>? ItemTypesGridView { get; set; }
    private DtoForSubMenus? SubMenu { get; set; } = new();
    private string? PrimaryButtonText { get; set; }
    /// <summary>
    /// Snapshot of the name as loaded, used to tell whether the user has changed it.
    /// </summary>
    private string? ExistingItemsTypeName { get; set; }
    private int PageSize { get; set; }
    private bool ShowPanelSpinner { get; set; }
    /// <summary>
    /// The submenu must be resolved before the first render that shows the card, because its
    /// actions and permissions drive the header buttons and the Action column.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            // Leading slashes are added to the parameters, e.g. ApplicationUrl "inventory" is
            // looked up as "/inventory".
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            PageSize = await JsInteropService!.GetDynamicPageSize().ConfigureAwait(false);

            await RefreshItemsTypesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService!);
        }
        catch (Exception ex)
        {
            ToastService?.ShowError(ex.Message, true);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Replaces ItemsTypes with a fresh list; if the call throws, the previous list stays in place
    /// and the error is shown as a toast.
    /// </summary>
    private async Task RefreshItemsTypesAsync()
    {
        try
        {
            ShowSpinner = true;

            ItemsTypes = await ItemsTypeClient!.GetTypesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService!);
        }
        catch (Exception ex)
        {
            ToastService?.ShowError(ex.Message, true);
        }
        finally
        {
            ShowSpinner = false;
            // Because the awaits use ConfigureAwait(false), the continuation may not be on the
            // renderer's context, so the re-render is dispatched through InvokeAsync.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// TypeId above zero marks an existing record. E.g. TypeId 0 gives "Add" and a blank object,
    /// while TypeId 7 gives "Update" and fetches record 7 from the server. The panel opens first
    /// with its own spinner, and any exception closes it again.
    /// </summary>
    private async Task ShowItemTypePanelAsync(DtoForItemsType itemsType)
    {
        try
        {
            ShowPanel = true;
            ShowPanelSpinner = true;

            DisablePrimaryButton = false;
            PrimaryButtonText = itemsType.TypeId > 0 ? "Update" : "Add";
            PanelTitle = itemsType.TypeId > 0 ?
            "Edit Items Type" : "Add Items Type";

            ItemsType = itemsType.TypeId > 0 ? await ItemsTypeClient!.GetTypeAsync(itemsType.TypeId).ConfigureAwait(false) : new();
            // For a new record this becomes empty, so DisablePrimaryBtn keeps the button disabled
            // until a non-blank name is typed.
            ExistingItemsTypeName = ItemsType?.TypeName ?? string.Empty;
        }
        catch (HttpRequestException ex)
        {
            ShowPanel = false;
            HandleException.HttpRequestException(ex, ToastService!);
        }
        catch (Exception ex)
        {
            ShowPanel = false;
            ToastService?.ShowError(ex.Message, true);
        }
        finally
        {
            ShowPanelSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Called when add button clicked to add new item type
    /// </summary>
    /// <returns>Task</returns>
    private async Task OnAddBtnClickedAsync()
    {
        await ShowItemTypePanelAsync(new()).ConfigureAwait(false);
    }

    /// <summary>
    /// Called when panel close button or save button is clicked.
    /// stats -> it determines whether close button or save button is clicked
    /// true -> save button clicked
    /// false -> close button clicked
    /// </summary>
    /// <param name="status"></param>
    /// <returns>Task</returns>
    private async Task HandlePanelSubmitAsync(bool status)
    {
        // if hide btn clicked hide the panel
        // if save btn clicked hide the panel
        if (!status)
        {
            ShowPanel = false;
            return;
        }

        try
        {
            DisablePrimaryButton = true;
            // When ItemsType is null the lifted comparison is false, which selects "Adding...".
            PrimaryButtonText = ItemsType?.TypeId > 0 ? "Updating..." : "Adding...";

            var response = await ItemsTypeClient!.SubmitTypeAsync(ItemsType!).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService?.ShowError(response.Message!, true);
                return;
            }

            // The list is reloaded only after a successful response, so the grid shows the
            // server's stored state.
            await RefreshItemsTypesAsync().ConfigureAwait(false);
            ToastService?.ShowSuccess("Items type submitted successfully");
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService!);
        }
        catch (Exception ex)
        {
            ToastService?.ShowError(ex.Message, true);
        }
        finally
        {
            ShowPanel = false;
        }
    }

    /// <summary>
    /// Disables the button when the trimmed name equals the loaded one or is blank. E.g. existing
    /// "Tools" and typed " Tools " counts as unchanged, while "tools" differs under the
    /// culture-sensitive, case-sensitive comparison. Otherwise the in-flight flag decides.
    /// </summary>
    private bool DisablePrimaryBtn()
    {
        // if existing name is equal to the filled name
        // then do not allow user to change the name
        // instead disable the primary button
        if (string.Equals(ExistingItemsTypeName?.Trim(), ItemsType?.TypeName?.Trim(), StringComparison.CurrentCulture)
        || string.IsNullOrWhiteSpace(ItemsType?.TypeName)) return true;

        return DisablePrimaryButton;
    }

    /// <summary>
    /// Sequence numbers are fixed literals, so the loop below reuses 8 to 16 for every action. Each
    /// one is a sibling of the same component type.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "card mt-1");
            builder.AddAttribute(3, "style", $"border-top: 3px solid {ScomsConfig.ColorPalette?.Primary}");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header py-1 px-2");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center");

            // Each submenu action becomes a button. Its click and disabled state are delegated to
            // ActionService, which receives this component.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(8);
                builder.AddComponentParameter(9, "Title", action.Title);
                builder.AddComponentParameter(10, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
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

            builder.AddMarkupContent(17, "<div class=\"mx-auto\"></div>");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(20);
            builder.AddComponentParameter(21, "FloatingLabel", true);
            builder.AddComponentParameter(22, "Label", "Search");
            builder.AddComponentParameter(23, "Placeholder", "Search");
            // Search text is forwarded to the grid via the captured reference, so filtering
            // happens inside the grid rather than by reloading ItemsTypes.
            builder.AddComponentParameter(24, "OnInput", EventCallback.Factory.Create<string>(this, new Action<string>(searchText => ItemTypesGridView!.Search(searchText))));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ScomsGridView<DtoForItemsType>>(26);
            builder.AddComponentParameter(27, "DataSource", ItemsTypes);
            builder.AddComponentParameter(28, "PageSize", PageSize);
            builder.AddComponentParameter(29, "EnableSorting", true);
            builder.AddComponentParameter(30, "EnablePagination", true);
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<GridColumns>(32);
                gridBuilder.AddAttribute(33, "ChildContent", (RenderFragment)BuildGridColumns);
                gridBuilder.CloseComponent();
            }));
            // Captures the grid instance after it is created so the search box can call it on
            // later renders.
            builder.AddComponentReferenceCapture(45, gridView => ItemTypesGridView = (ScomsGridView<DtoForItemsType>)gridView);
            builder.CloseComponent();
        }

        builder.OpenComponent<ScomsDialog>(46);
        builder.AddComponentParameter(47, "ShowAsPanel", true);
        builder.AddComponentParameter(48, "Width", "300px");
        builder.AddComponentParameter(49, "PrimaryButtonText", PrimaryButtonText);
        // DisablePrimaryBtn is evaluated on every render. The ValueChanged callback below triggers
        // a re-render of this component, so the button state follows each keystroke.
        builder.AddComponentParameter(50, "DisablePrimaryButton", DisablePrimaryBtn());
        // The dialog reports true for the primary button and false for close, which
        // HandlePanelSubmitAsync uses to choose its path.
        builder.AddComponentParameter(51, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
        builder.AddComponentParameter(52, "ShowDialog", ShowPanel);
        builder.AddAttribute(53, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(54, PanelTitle)));
        builder.AddAttribute(55, "ChildContent", (RenderFragment)(panelBuilder =>
        {
            if (ShowPanelSpinner)
            {
                panelBuilder.OpenComponent<ScomsSpinner>(56);
                panelBuilder.CloseComponent();
            }
            else
            {
                panelBuilder.OpenElement(57, "div");
                panelBuilder.AddAttribute(58, "class", "mb-1");
                panelBuilder.OpenComponent<ScomsTextBox>(59);
                panelBuilder.AddComponentParameter(60, "Label", "Type Name");
                panelBuilder.AddComponentParameter(61, "Placeholder", "Type Name");
                panelBuilder.AddComponentParameter(62, "FloatingLabel", true);
                panelBuilder.AddComponentParameter(63, "EnableRequiredSymbol", true);
                panelBuilder.AddComponentParameter(64, "Value", ItemsType!.TypeName);
                // Edits are written straight into ItemsType. Closing without saving only hides the
                // panel; the next open reloads the record anyway.
                panelBuilder.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => ItemsType!.TypeName = value)));
                panelBuilder.CloseComponent();
                panelBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The Type Name column is added on every render. The Action column with edit buttons is added
    /// only when the submenu grants the Update permission.
    /// </summary>
    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(34);
        builder.AddComponentParameter(35, "Heading", "Type Name");
        builder.AddComponentParameter(36, "Field", "TypeName");
        builder.CloseComponent();

        if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true)
        {
            builder.OpenComponent<GridColumn>(37);
            builder.AddComponentParameter(38, "Heading", "Action");
            builder.AddAttribute(39, "Template", (RenderFragment<object>)(context => actionBuilder => BuildEditButton(actionBuilder, context as DtoForItemsType)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The click passes the row to ShowItemTypePanelAsync, which refetches the record by its TypeId
    /// instead of editing the row object itself.
    /// </summary>
    private void BuildEditButton(RenderTreeBuilder builder, DtoForItemsType? itemsType)
    {
        builder.OpenComponent<ScomsButton>(40);
        builder.AddComponentParameter(41, "ButtonClass", "p-0 m-0 border-0 brand-color");
        builder.AddComponentParameter(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowItemTypePanelAsync(itemsType!)));
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(44, "<i class=\"fa fa-edit\"></i>")));
        builder.CloseComponent();
    }
}
