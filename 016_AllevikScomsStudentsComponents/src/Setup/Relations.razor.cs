/*
 * Manages relation records in a grid with a side panel for adding and editing them. On startup the
 * component resolves its submenu and a page size, then loads every relation from the relation
 * client and copies the list into browser local storage under "relations". Selecting a row or
 * pressing add opens the panel: editing fetches a fresh copy by ID, while adding starts from an
 * empty record. Submitting trims the name, sends it to the server and reloads the list and its
 * cached copy when the server reports success.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Students.Components.Setup;

public partial class Relations : ComponentBase
{
    private ScomsGridView<DtoForRelation> RelationGrid;

    [Inject] public JsInteropService JsInteropService { get; set; }
    [Inject] public IRelationClient RelationClient { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public IToastService ToastService { get; set; }

    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    [Parameter] public string TenantId { get; set; }
    [Parameter] public bool ShowStaticActions { get; set; } = false;
    /// <summary>
    /// When null, a page size is asked for through JS interop during initialization; a value passed
    /// by the parent is kept.
    /// </summary>
    [Parameter] public int? PageSize { get; set; }


    public DtoForRelation Relation { get; set; }
    public List<DtoForRelation> RelationList { get; set; }
    public bool ShowPanel { get; set; } = false;
    public string PanelTitle { get; set; }
    public string PrimaryButtonText { get; set; }
    public bool DisablePrimaryButton { get; set; } = false;
    public DtoForSubMenus SubMenu { get; set; }
    public bool ShowSpinner { get; set; } = false;
    public bool ShowPanelSpinner { get; set; } = false;
    /// <summary>
    /// Trimmed name as loaded for editing, so the primary button can stay disabled until the name
    /// actually changes.
    /// </summary>
    public string ExistingRelationName { get; set; }
    public string SearchText { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

            // The null-coalescing assignment keeps any page size supplied by the parent and only
            // queries the browser otherwise.
            PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);

            await RefreshRelationsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, default);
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

    private async Task RefreshRelationsAsync()
    {
        try
        {
            ShowSpinner = true;
            // Clearing the search text makes the reloaded list appear unfiltered.
            SearchText = string.Empty;
            RelationList = await RelationClient.GetRelationsAsync().ConfigureAwait(false);

            // The old cache entry is removed before the new list is written, so "relations" in
            // local storage mirrors the latest server list. If the fetch throws, both the cache
            // and RelationList keep their previous values.
            await LocalStorageService.RemoveItemAsync("relations").ConfigureAwait(false);
            await LocalStorageService.SetItemAsync<List<DtoForRelation>>("relations", RelationList).ConfigureAwait(false);
            // InvokeAsync sends the re-render to the renderer's dispatcher, because
            // ConfigureAwait(false) may resume this code on another thread.
            InvokeAsync(StateHasChanged);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, default);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task AddBtnClickedAsync()
    {
        await ShowRelationPanelAsync(new DtoForRelation()).ConfigureAwait(false);
    }

    private async Task ShowRelationPanelAsync(DtoForRelation relation)
    {
        try
        {
            ShowPanel = true;
            ShowPanelSpinner = true;
            // A RelationID above zero marks an existing record. For example, ID 5 gives "Update",
            // "Edit Relation" and a server fetch, while ID 0 gives "Add", "Add Relation" and a new
            // empty record.
            PrimaryButtonText = relation.RelationID > 0 ? "Update" : "Add";
            PanelTitle = relation.RelationID > 0 ? "Edit Relation" : "Add Relation";
            Relation = relation.RelationID > 0 ? await RelationClient.GetRelationAsync(relation.RelationID).ConfigureAwait(false) : new DtoForRelation();
            DisablePrimaryButton = false;
            ExistingRelationName = Relation?.Relation;
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, default);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowPanelSpinner = false;
        }
    }
    /// <summary>
    /// Returns true for a blank or whitespace-only name. When editing, it also returns true if the
    /// trimmed name equals the trimmed original, so "Uncle " against an original "Uncle" stays
    /// disabled.
    /// </summary>
    private bool DisablePrimaryBtn()
    {
        if (string.IsNullOrWhiteSpace(Relation?.Relation))
        {
            return true;
        }
        else if (Relation?.RelationID > 0 && Relation?.Relation.Trim() == ExistingRelationName.Trim())
        {
            return true;
        }
        else
            return false;
    }

    private async Task HandleRowSelectAsync(DtoForRelation relation)
    {
        await ShowRelationPanelAsync(relation).ConfigureAwait(false);
    }

    /// <summary>
    /// A false status means the panel was cancelled, so it closes without submitting.
    /// </summary>
    private async Task HandlePanelSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowPanel = false;
            return;
        }

        try
        {
            DisablePrimaryButton = true;
            PrimaryButtonText = Relation.RelationID > 0 ? "Updating..." : "Adding...";
            // Trimming before the submit stores the name without stray spaces, matching the
            // trimmed comparison in DisablePrimaryBtn.
            Relation.Relation = Relation?.Relation.Trim();
            var response = await RelationClient.SubmitRelationAsync(Relation).ConfigureAwait(false);
            if (!response.IsSuccess)
            {

                ToastService.ShowError(response.Message);
                // Even after this early return the finally block still closes the panel, and the
                // list is not reloaded.
                return;
            }
            await RefreshRelationsAsync().ConfigureAwait(false);

            // The success message is chosen by the submitted record's ID: a positive ID reports an
            // update and otherwise an addition.
            if (Relation?.RelationID > 0)
                ToastService.ShowSuccess("Relation updated successfully");
            else
                ToastService.ShowSuccess("New Relation added successfully");
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, default);
        }
        catch (Exception ex)
        {

            ToastService.ShowError(ex.Message);
        }
        finally
        {

            ShowPanel = false;
        }
    }
}
