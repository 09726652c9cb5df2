/*
 * Blazor code-behind for a page that lists item sub-categories of one selected category and adds
 * or edits them in a side panel. On initialization it resolves the sub-menu, gets a page size from
 * JavaScript, loads the categories, selects the first one and loads that category's
 * sub-categories. Choosing another category sets CategoryId and reloads the list. Opening the
 * panel either fetches an existing sub-category or creates a new one in the current category, and
 * records its name and category so DisablePrimaryBtn can spot unchanged input. Submitting sends
 * SubCategory, reloads the list on success and then closes the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Inventory.Components.Setup;

public partial class ItemsSubCategoryComponent : ComponentBase
{
    #region Injections

    [Inject]
    public IItemsSubCategoryClient ItemsSubCategoryClient { get; set; } = default!;

    [Inject]
    public IItemsCategoryClient ItemsCategoryClient { get; set; } = default!;

    [Inject]
    public IJSRuntime JsRuntime { get; set; } = default!;

    [Inject]
    public IToastService ToastService { get; set; } = default!;

    #endregion

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string? ApplicationUrl { get; set; }

    [Parameter]
    public string? MenuUrl { get; set; }

    public IEnumerable<DtoForItemsSubCategory>? SubCategories { get; set; }
    public IEnumerable<DtoForItemsCategory>? Categories { get; set; }
    public DtoForItemsSubCategory? SubCategory { get; set; }

    public ScomsGridView<DtoForItemsSubCategory> SubCategoryGridView { get; set; }

    #region Controls

    public bool ShowPanel { get; set; }

    public string? PanelTitle { get; set; }

    public string? PrimaryButtonText { get; set; }

    public bool DisablePrimaryButton { get; set; }

    #endregion

    public bool ShowSpinner { get; set; }

    public DtoForSubMenus? SubMenu { get; set; }

    /// <summary>
    /// Name recorded when the panel opens; DisablePrimaryBtn compares the edited name against it.
    /// </summary>
    public string? ExistingSubCategoryName { get; set; }

    /// <summary>
    /// Category recorded when the panel opens, compared the same way as the name.
    /// </summary>
    public int ExistingCategoryId { get; set; }
    public int PageSize { get; set; }
    public bool ShowPanelSpinner { get; set; }
    /// <summary>
    /// Selected category filter. It stays 0 when no categories load, and that 0 is still passed to
    /// GetSubCategoriesAsync.
    /// </summary>
    public int CategoryId { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // Relies on a page-side JavaScript function named calculatePageSize. If the call
            // throws, the general catch shows the message and no sub-categories are loaded.
            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize");
            Categories = await ItemsCategoryClient.GetCategoriesAsync();
            // For example, if the first category has CategoryId 5, the list opens with the
            // sub-categories of 5.
            CategoryId = Categories?.FirstOrDefault()?.CategoryId ?? 0;

            await RefreshSubCategoriesAsync();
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

    private async Task RefreshSubCategoriesAsync()
    {
        try
        {
            ShowSpinner = true;

            // The list reads CategoryId at call time, so callers must set it first.
            SubCategories = await ItemsSubCategoryClient.GetSubCategoriesAsync(CategoryId);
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
            // Forces a re-render once the list is replaced, even after an error.
            StateHasChanged();
        }
    }

    private async Task ShowSubCategoryPanelAsync(DtoForItemsSubCategory subCategory)
    {
        try
        {
            ShowPanel = true;
            ShowPanelSpinner = true;
            DisablePrimaryButton = false;
            // An id above 0 selects edit mode; any other id selects add mode, with its labels and
            // a blank record.
            PrimaryButtonText = subCategory.SubCategoryId > 0 ? "Update" : "Add";
            PanelTitle = subCategory.SubCategoryId > 0 ? "Edit Sub Category" : "Add Sub Category";
            // A new record starts in the currently selected category, so after saving it appears
            // in the reloaded list.
            SubCategory = subCategory.SubCategoryId > 0 ? await ItemsSubCategoryClient.GetSubCategoryAsync(subCategory.SubCategoryId) : new DtoForItemsSubCategory
            {
                CategoryId = CategoryId
            };

            // Records the loaded values so an untouched form can be detected.
            ExistingSubCategoryName = SubCategory?.SubCategoryName ?? string.Empty;
            ExistingCategoryId = SubCategory?.CategoryId ?? 0;
        }
        catch (HttpRequestException ex)
        {
            // Closes the panel on failure so a half-loaded form is not left open.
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
            StateHasChanged();
        }
    }

    private async Task OnAddBtnClickedAsync()
    {
        await ShowSubCategoryPanelAsync(new DtoForItemsSubCategory());
    }

    private async Task HandlePanelSubmitAsync(bool status)
    {
        // A false status means the panel was dismissed, so nothing is sent.
        if (!status)
        {
            ShowPanel = false;

            return;
        }

        try
        {
            DisablePrimaryButton = true;
            // SubCategory is set by ShowSubCategoryPanelAsync, which has to run before this
            // handler.
            PrimaryButtonText = SubCategory.SubCategoryId > 0 ? "Updating..." : "Adding...";
            Response response = await ItemsSubCategoryClient.SubmitSubCategoryAsync(SubCategory);

            if (!response.IsSuccess)
            {
                // The return still runs the finally block, so the panel closes and the edits are
                // dropped.
                ToastService.ShowError(response.Message);

                return;
            }

            await RefreshSubCategoriesAsync();
            ToastService.ShowSuccess("Category submitted successfully");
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
            // Runs after success, a failed response or an exception alike.
            ShowPanel = false;
        }
    }

    private bool DisablePrimaryBtn()
    {
        // True when both trimmed names and the category match the recorded values. For example,
        // "Tools " against "Tools" in the same category gives true.
        return string.Equals(ExistingSubCategoryName?.Trim(), SubCategory?.SubCategoryName?.Trim(), StringComparison.CurrentCulture)
               && ExistingCategoryId == SubCategory?.CategoryId;
    }

    private async Task OnCategoryChangedAsync(int categoryId)
    {
        // Set before refreshing, because RefreshSubCategoriesAsync reads CategoryId.
        CategoryId = categoryId;

        await RefreshSubCategoriesAsync();
    }
}
