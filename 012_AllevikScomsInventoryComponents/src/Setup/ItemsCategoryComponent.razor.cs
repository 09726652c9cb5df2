/*
 * Runs a screen for setting up item categories. On start it loads the category list, and it then
 * opens a panel to add or edit one category, submits it and reloads the list. OnInitializedAsync
 * resolves the sub-menu, asks the browser for a page size and calls RefreshCategoriesAsync.
 * ShowCategoryPanelAsync fills the shared Category field and copies its name, type and account id
 * into the Existing fields, which DisablePrimaryBtn compares against the edits. OnTypeChangedAsync
 * loads the account list that matches the chosen type. Errors from service calls are shown as
 * toast messages and are not rethrown.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Shared.Services;
using Microsoft.AspNetCore.Components;
using CYRODEX.UI.Components.Interface;
using CYRODEX.Client.Interface.Accounting;
using Allevik.Scoms.Shared.Interface.Pos;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using Allevik.Scoms.Shared;
using CYRODEX.Shared.Dtos.Response;
using Allevik.Scoms.Shared.Components.Grid;
using CYRODEX.Shared.Accounting;
using Allevik.Scoms.Shared.Helper;
using CYRODEX.Client.Interface.Auth;
using Microsoft.JSInterop;

namespace Allevik.Scoms.Inventory.Components.Setup;

public partial class ItemsCategoryComponent : ComponentBase
{
    [Inject] public IAccTreeClient? AccTreeClient { get; set; }
    [Inject] public IItemsCategoryClient? ItemsCategoryClient { get; set; }
    [Inject] public IJSRuntime? JsRuntime { get; set; }
    [Inject] public IToastService? ToastService { get; set; }
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string? ApplicationUrl { get; set; }
    [Parameter] public string? MenuUrl { get; set; }


    public IEnumerable<DtoForItemsCategory>? Categories { get; set; }
    /// <summary>
    /// Record bound to the add/edit panel. ShowCategoryPanelAsync assigns it before the panel's
    /// fields are used.
    /// </summary>
    public DtoForItemsCategory Category { get; set; } = null!;
    public ScomsGridView<DtoForItemsCategory>? CategoryGridView { get; set; }
    public bool ShowPanel { get; set; }
    public string? PanelTitle { get; set; }
    public string? PrimaryButtonText { get; set; }
    public bool DisablePrimaryButton { get; set; }
    public DtoForSubMenus? SubMenu { get; set; }
    /// <summary>
    /// The Existing values hold the category as it was loaded, so DisablePrimaryBtn can tell when
    /// nothing has been edited.
    /// </summary>
    public string? ExistingCategoryName { get; set; }
    public ItemsType ExistingType { get; set; }
    public int ExistingAssetsId { get; set; }
    public int PageSize { get; set; }

    public bool ShowPanelSpinner { get; set; }

    /// <summary>
    /// Account choices for the selected item type, filled by OnTypeChangedAsync.
    /// </summary>
    public List<AccountTreeDto>? AccTreeList { get; set; }
    

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // The page size comes from the JavaScript function calculatePageSize, run in the
            // browser through JS interop.
            PageSize = await JsRuntime!.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
            await RefreshCategoriesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex) { HandleException.HttpRequestException(ex, ToastService!); }
        catch (Exception ex) { ToastService!.ShowError(ex.Message); }
        finally { ShowSpinner = false; }
    }

    private async Task RefreshCategoriesAsync()
    {
        try
        {
            ShowSpinner = true;
            Categories = await ItemsCategoryClient!.GetCategoriesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex) { HandleException.HttpRequestException(ex, ToastService!); }
        catch (Exception ex) { ToastService!.ShowError(ex.Message); }
        finally
        {
            ShowSpinner = false;
            // After ConfigureAwait(false) the code may not be on the renderer's context, so the
            // re-render is dispatched through InvokeAsync. The returned task is not awaited.
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task ShowCategoryPanelAsync(DtoForItemsCategory category)
    {
        try
        {
            ShowPanel = true;
            ShowPanelSpinner = true;
            DisablePrimaryButton = false;
            // A CategoryId above zero marks an existing record. For example, id 7 gives "Update"
            // and "Edit Category" and loads the record from the server, while id 0 gives "Add" and
            // an empty record.
            PrimaryButtonText = category.CategoryId > 0 ? "Update" : "Add";
            PanelTitle = category.CategoryId > 0 ? "Edit Category" : "Add Category";
            Category = category.CategoryId > 0 ? await ItemsCategoryClient!.GetCategoryAsync(category.CategoryId).ConfigureAwait(false) : new DtoForItemsCategory();
            if (category.CategoryId > 0)
            {
                // The category's own type is passed in, so OnTypeChangedAsync sees no type change.
                // It keeps the stored AssetsId and only loads the matching account list.
                await OnTypeChangedAsync(Category.Type).ConfigureAwait(false);
            }
            // Snapshot of the values as loaded. For a new category these are the defaults of an
            // empty record.
            ExistingCategoryName = Category?.CategoryName ?? string.Empty;
            ExistingType = (Category?.Type).Value;
            ExistingAssetsId = (Category?.AssetsId).Value;
        }
        catch (HttpRequestException ex) { ShowPanel = false; HandleException.HttpRequestException(ex, ToastService!); }
        catch (Exception ex) { ShowPanel = false; ToastService!.ShowError(ex.Message); }
        finally
        {
            ShowPanelSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task OnAddBtnClickedAsync()
    {
        await ShowCategoryPanelAsync(new DtoForItemsCategory()).ConfigureAwait(false);
    }

    private async Task HandlePanelSubmitAsync(bool status)
    {
        // A false status means the panel was dismissed, so it closes without saving.
        if (!status)
        {
            ShowPanel = false;
            return;
        }
        try
        {
            DisablePrimaryButton = true;
            PrimaryButtonText = Category.CategoryId > 0 ? "Updating..." : "Adding...";
            Response response = await ItemsCategoryClient!.SubmitCategoryAsync(Category).ConfigureAwait(false);
            // On a rejected submit the panel stays open with the user's edits, and the finally
            // block re-enables the button so they can retry.
            if (!response.IsSuccess)
            {
                ToastService!.ShowError(response.Message);
                return;
            }
            ShowPanel = false;
            // The list is reloaded before the success toast so the grid shows the saved row.
            await RefreshCategoriesAsync().ConfigureAwait(false);
            ToastService!.ShowSuccess(Category.CategoryId > 0 ? "Category updated successfully" : "New category added successfully");
        }
        catch (HttpRequestException ex) { HandleException.HttpRequestException(ex, ToastService!); }
        catch (Exception ex) { ToastService!.ShowError(ex.Message); }
        finally
        {
            DisablePrimaryButton = false;
            // Restores the idle label whether the submit succeeded, failed or threw.
            PrimaryButtonText = Category.CategoryId > 0 ? "Update" : "Add";
        }
    }

    private bool DisablePrimaryBtn()
    {
        // Because && binds tighter than ||, the button is disabled in three cases: the trimmed
        // name, the type and the account id all match the snapshot; the name is blank; or the type
        // is Assets or Stock and AssetsId is zero or less. For example, name "Raw", type Stock and
        // AssetsId 0 leaves it disabled.
        return string.Equals(ExistingCategoryName?.Trim(), Category?.CategoryName?.Trim(), StringComparison.CurrentCulture) &&
               ExistingType == Category?.Type && ExistingAssetsId == Category?.AssetsId ||
                string.IsNullOrWhiteSpace(Category?.CategoryName) ||
              Category?.Type is ItemsType.Assets or ItemsType.Stock && Category?.AssetsId <= 0;
    }
    private async Task OnTypeChangedAsync(ItemsType itemsType)
    {
        try
        {
            // Changing to a different type clears the account chosen under the old type's list.
            // Passing the current type keeps it.
            if (Category.Type != itemsType) Category.AssetsId = 0;
            Category.Type = itemsType;
            switch (Category.Type)
            {
                case ItemsType.Stock:
                    // The account head is looked up by its code, and its AccountId then selects
                    // the accounts listed under that head.
                    var stockhead = await AccTreeClient!.GetManageHeadAsync("STOCK").ConfigureAwait(false);
                    AccTreeList = await AccTreeClient!.GetAccTreeListAsync(stockhead.AccountId).ConfigureAwait(false);
                    // Only the first two accounts under the stock head are offered.
                    AccTreeList = AccTreeList.Take(2).ToList();
                    break;

                case ItemsType.Assets:
                    var assetshead = await AccTreeClient!.GetManageHeadAsync("FASSETS").ConfigureAwait(false);
                    AccTreeList = await AccTreeClient!.GetAccTreeListAsync(assetshead.AccountId).ConfigureAwait(false);
                    break;

                default:
                    // Other types carry no account, so the id is reset to zero.
                    Category.AssetsId = 0;
                    break;
            }
        }
        catch (HttpRequestException ex) { HandleException.HttpRequestException(ex, ToastService!); }
        catch (Exception e)
        {
            ToastService!.ShowError(e.Message);
        }
    }
}
