/*
 * Blazor component, built by hand in BuildRenderTree, that shows the Zoom apps returned by
 * IZoomAppService in a paged, searchable grid and lets the user add, edit and delete them. On
 * initialization it resolves the sub-menu whose actions become header buttons, then loads the
 * list. While a load or delete runs, a spinner replaces the header and grid. OnAddZoomApp and each
 * row's edit button open ZoomAppEntryDialogComponent with an app id, and a confirmed close reloads
 * the list. Row deletes go through a confirmation dialog that is always mounted, whose button text
 * and enabled state follow the delete call, and exceptions caught on the load and delete paths
 * appear as error toasts.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.UI.Components.Interface;
using CYRODEX.Shared.Meeting;
using Blazored.LocalStorage;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Interface.Meeting;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Button;
using CYRODEX.Shared.StringHelper;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Shared.Dtos.Auth;

namespace Allevik.Scoms.Utilities.Components.Meeting;

public class ZoomAppComponent : ComponentBase
{
    #region Injects
    [Inject]
    IToastService ToastService { get; set; } = default!;
    [Inject]
    IZoomAppService ZoomAppService { get; set; } = default!;
    [Inject]
    ILocalStorageService LocalStorageService { get; set; } = default!;
    #endregion

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; } = null!;
    [Parameter]
    public string MenuUrl { get; set; } = null!;


    #region Properties
    /// <summary>
    /// Starts as an empty array so the grid can render before the first load completes, and is
    /// replaced wholesale by each refresh.
    /// </summary>
    private IEnumerable<DtoForZoomApp> ZoomAppList { get; set; } = Array.Empty<DtoForZoomApp>();

    /// <summary>
    /// Assigned by the component reference capture in RenderZoomAppGrid, so it stays null until the
    /// grid has rendered once; the search box uses it.
    /// </summary>
    private ScomsGridView<DtoForZoomApp> GridView { get; set; } = null!;

    /// <summary>
    /// Holds the row id from the moment the confirmation opens until the user confirms, because the
    /// dialog's OnClose callback only reports a bool.
    /// </summary>
    private long AppIdToDelete { get; set; }
    /// <summary>
    /// Id handed to the entry dialog: 0 from OnAddZoomApp, or the row's AppId from the edit button.
    /// </summary>
    private long AppId { get; set; }

    private bool ShowSpinner { get; set; }
    private bool ShowZoomAppEntryDialog { get; set; }
    private bool ShowDeleteZoomAppConfirmationDialog { get; set; }
    /// <summary>
    /// Together with DeletePrimaryBtnText, this drives the confirmation dialog's primary button so
    /// it cannot be pressed again while a delete is running.
    /// </summary>
    private bool IsDisableDeleteBtn { get; set; }
    private string DeletePrimaryBtnText { get; set; } = null!;
    public DtoForSubMenus? SubMenu { get; set; }
    #endregion

    #region Events

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // Both URL parts get a leading slash before the lookup, so ApplicationUrl "meetings"
            // becomes "/meetings". A null result is tolerated later, because the header then
            // renders no action buttons.
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}",$"/{MenuUrl}", SubMenuId);
            // ConfigureAwait(true) resumes on the renderer's context, so the finally block below
            // changes component state on the same context.
            await RefreshZoomAppListAsync().ConfigureAwait(true);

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

    private async Task RefreshZoomAppListAsync()
    {
        try
        {
            ShowSpinner = true;
            ZoomAppList = await ZoomAppService.GetZoomAppsAsync().ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // Queues a re-render through the dispatcher. This matters for callers that awaited
            // with ConfigureAwait(false), whose code may have resumed outside the renderer's
            // context. The call is not awaited.
            InvokeAsync(StateHasChanged);
        }
    }

    private void OnAddZoomApp()
    {
        // The value 0 is passed here, while the row edit button passes a real AppId, so the dialog
        // can tell the two cases apart by the id alone.
        OpenZoomAppEntryDialog(0);
    }

    private void OpenZoomAppEntryDialog(long appId)
    {
        ShowZoomAppEntryDialog = true;
        AppId = appId;
    }

    private async Task ZoomAppEntryDialogCloseAsync(bool status)
    {
        // A false status means the dialog closed without saving, so it is hidden without reloading
        // the list.
        if (!status) { ShowZoomAppEntryDialog = false; return; }

        await RefreshZoomAppListAsync().ConfigureAwait(false);
        // The dialog is hidden only after the reload, so it stays mounted while the list
        // refreshes.
        ShowZoomAppEntryDialog = false;
    }

    /// <summary>
    /// Resets the button text and enabled state on every open, because the cancel path in
    /// CloseDeleteZoomAppConfirmationDialogAsync leaves the button disabled.
    /// </summary>
    private void OpenDeleteZoomAppConfirmationDialog(long appId)
    {
        DeletePrimaryBtnText = "Delete";
        IsDisableDeleteBtn = false;
        AppIdToDelete = appId;
        ShowDeleteZoomAppConfirmationDialog = true;
    }

    private async Task CloseDeleteZoomAppConfirmationDialogAsync(bool status)
    {
        // The button is disabled first, so a cancel leaves it disabled until
        // OpenDeleteZoomAppConfirmationDialog resets it.
        IsDisableDeleteBtn = true;
        if (!status) { ShowDeleteZoomAppConfirmationDialog = false; return; }

        try
        {
            ShowSpinner = true;
            IsDisableDeleteBtn = true;
            DeletePrimaryBtnText = "Deleting";
            await ZoomAppService.DeleteZoomAppAsync(AppIdToDelete).ConfigureAwait(false);
            // Reached only if the delete succeeded. If DeleteZoomAppAsync throws, the dialog stays
            // open with an error toast, and the finally block re-enables the button so the user
            // can retry or cancel.
            ShowDeleteZoomAppConfirmationDialog = false;
            await RefreshZoomAppListAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs on success and on failure. It restores the "Delete" text and the enabled button
            // so the next open starts clean.
            ShowSpinner = false;
            DeletePrimaryBtnText = "Delete";
            IsDisableDeleteBtn = false;
        }
    }
    #endregion

    #region Render

    /// <summary>
    /// Sequence numbers passed to RenderTreeBuilder must stay fixed for each source position so
    /// Blazor can diff renders. Keep them unique across these helper methods when adding elements.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While the spinner shows, the header and grid are not rendered at all, so a later render
        // creates the grid anew and captures its reference again.
        if (ShowSpinner)
        {
            RenderSpinner(builder);
        }
        else
        {
            RenderCardHeader(builder);
            RenderZoomAppGrid(builder);
        }

        // The entry dialog is mounted only while it is open, so each open creates a new instance
        // with the current AppId instead of reusing the previous state.
        if (ShowZoomAppEntryDialog)
        {
            builder.OpenComponent<ZoomAppEntryDialogComponent>(71);
            builder.AddAttribute(72, "AppId", AppId);
            builder.AddAttribute(73, "OnClose", EventCallback.Factory.Create<bool>(this, ZoomAppEntryDialogCloseAsync));
            builder.CloseComponent();
        }

        // The confirmation dialog is always rendered, and its visibility is controlled through its
        // ShowDialog parameter instead.
        RenderDeleteConfirmationDialog(builder);
    }

    private static void RenderSpinner(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex justify-content-center align-items-center");
        builder.AddAttribute(2, "style", "height: 100%; padding: 2rem 0;");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", "margin-top: 2rem;");
        builder.OpenComponent<ScomsSpinner>(5);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderCardHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "card");
        builder.AddAttribute(8, "style", "border-top: 3px solid #002a5c");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "card-header py-1 px-2");

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "d-flex gap-1 align-items-center");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "d-flex gap-1 align-items-center");
        // A null SubMenu or null Actions yields no buttons instead of an exception. The loop
        // reuses sequence numbers 15–23 on each pass, which Blazor allows for one source location.
        foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
        {
            builder.OpenComponent<ScomsButton>(15);
            builder.AddAttribute(16, "Title", action?.Title);
            builder.AddAttribute(17, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddAttribute(18, "ButtonClass", action?.ButtonClass);
            builder.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // The closure captures this iteration's action, so each button passes its own
                // Function to ActionService together with this component.
                ActionService.HandleActionClick(this, action?.Function);
            }));
            builder.AddAttribute(20, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.OpenElement(22, "i");
                iconBuilder.AddAttribute(23, "class", action?.Icon);
                iconBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        // An auto-margin flex spacer that pushes the search box to the right end of the header.
        builder.AddMarkupContent(24, "<div class=\"mx-auto\"></div>");

        builder.OpenElement(25, "div");
        builder.OpenComponent<ScomsTextBox>(26);
        builder.AddAttribute(27, "OnInput", EventCallback.Factory.Create<string>(this, searchText =>
        {
            // Filtering is delegated to the grid instance. This header is rendered only together
            // with the grid, so GridView has been captured by the time the user can type.
            GridView.Search(searchText);
        }));
        builder.AddAttribute(28, "Placeholder", "Search...");
        builder.AddAttribute(29, "IsClearable", true);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderZoomAppGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsGridView<DtoForZoomApp>>(30);
        builder.AddAttribute(31, "DataSource", ZoomAppList);
        builder.AddAttribute(32, "EnablePagination", true);
        builder.AddAttribute(33, "PageSize", 10);
        builder.AddAttribute(34, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<GridColumns>(35);
            gridBuilder.AddAttribute(36, "ChildContent", (RenderFragment)RenderZoomAppColumns);
            gridBuilder.CloseComponent();
        }));
        // Stores the rendered grid instance after rendering so the search handler can call Search
        // on it.
        builder.AddComponentReferenceCapture(70, reference => GridView = (ScomsGridView<DtoForZoomApp>)reference);
        builder.CloseComponent();
    }

    private void RenderZoomAppColumns(RenderTreeBuilder columnsBuilder)
    {
        columnsBuilder.OpenComponent<GridColumn>(37);
        columnsBuilder.AddAttribute(38, "Heading", "App ID");
        columnsBuilder.AddAttribute(39, "Field", "AppId");
        columnsBuilder.CloseComponent();

        columnsBuilder.OpenComponent<GridColumn>(41);
        columnsBuilder.AddAttribute(42, "Heading", "App Name");
        columnsBuilder.AddAttribute(43, "Visibility", true);
        columnsBuilder.AddAttribute(44, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            var zoomApp = context as DtoForZoomApp;
            // If zoomApp is null, the lifted comparison is false and the else branch runs. A name
            // of exactly 18 characters is shown whole in a paragraph, while a 25-character name
            // goes to CustomTextLingth with a limit of 18.
            if (zoomApp?.AppName.Length <= 18)
            {
                cellBuilder.OpenElement(45, "p");
                cellBuilder.AddContent(46, zoomApp?.AppName);
                cellBuilder.CloseElement();
            }
            else
            {
                cellBuilder.AddContent(47, StringHelper.CustomTextLingth(zoomApp?.AppName, 18));
            }
        }));
        columnsBuilder.CloseComponent();

        columnsBuilder.OpenComponent<GridColumn>(49);
        columnsBuilder.AddAttribute(50, "Heading", "Redirect Uri");
        columnsBuilder.AddAttribute(51, "Visibility", true);
        columnsBuilder.AddAttribute(52, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            var zoomApp = context as DtoForZoomApp;
            // Unlike App Name, this column sends every value through CustomTextLingth with the
            // same limit of 18, whatever its length.
            cellBuilder.AddContent(53, StringHelper.CustomTextLingth(zoomApp?.RedirectUri, 18));
        }));
        columnsBuilder.CloseComponent();

        columnsBuilder.OpenComponent<GridColumn>(55);
        columnsBuilder.AddAttribute(56, "Heading", "Actions");
        columnsBuilder.AddAttribute(57, "Visibility", true);
        columnsBuilder.AddAttribute(58, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            var zoomApp = context as DtoForZoomApp;

            cellBuilder.OpenComponent<ScomsButton>(59);
            cellBuilder.AddAttribute(60, "ButtonClass", "brand-color border-0");
            // Each row's lambda captures its own zoomApp, so edit opens the entry dialog with that
            // row's AppId.
            cellBuilder.AddAttribute(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenZoomAppEntryDialog(zoomApp!.AppId)));
            cellBuilder.AddAttribute(62, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.AddMarkupContent(63, "<i class=\"fa fa-edit\" style=\"color: #1861ac;\"></i>");
            }));
            cellBuilder.CloseComponent();

            cellBuilder.OpenComponent<ScomsButton>(65);
            cellBuilder.AddAttribute(66, "ButtonClass", "brand-color border-0");
            // Opening the confirmation only records the row id; nothing is deleted until the
            // dialog reports a confirmed close.
            cellBuilder.AddAttribute(67, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteZoomAppConfirmationDialog(zoomApp!.AppId)));
            cellBuilder.AddAttribute(68, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.AddMarkupContent(69, "<i class=\"fa-solid fa-trash\" style=\"color: red;\"></i>");
            }));
            cellBuilder.CloseComponent();
        }));
        columnsBuilder.CloseComponent();
    }

    private void RenderDeleteConfirmationDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(74);
        builder.AddAttribute(75, "PrimaryButtonText", DeletePrimaryBtnText);
        builder.AddAttribute(76, "SecondaryButtonText", "Cancel");
        builder.AddAttribute(77, "DisablePrimaryButton", IsDisableDeleteBtn);
        builder.AddAttribute(78, "Width", "350px");
        builder.AddAttribute(79, "ShowDialog", ShowDeleteZoomAppConfirmationDialog);
        // The dialog's bool result goes to CloseDeleteZoomAppConfirmationDialogAsync: true deletes
        // the app stored in AppIdToDelete, and false just hides the dialog.
        builder.AddAttribute(80, "OnClose", EventCallback.Factory.Create<bool>(this, CloseDeleteZoomAppConfirmationDialogAsync));
        builder.AddAttribute(81, "Title", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(82, "Delete Meeting");
        }));
        builder.AddAttribute(83, "ChildContent", (RenderFragment)(bodyBuilder =>
        {
            bodyBuilder.AddMarkupContent(84, "Do you want to delete a zoom app?");
        }));
        builder.CloseComponent();
    }
    #endregion
}
