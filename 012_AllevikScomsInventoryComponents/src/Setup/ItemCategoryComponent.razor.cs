/*
 * Blazor component logic that lists inventory categories and lets the user add or edit one in a
 * panel. On initialization it resolves the sub-menu, asks the browser for a page size and loads
 * the category list through the category client. Opening the panel either fetches an existing
 * category by id or starts a blank one. Submitting sends that category to the client, reloads the
 * list on success and closes the panel. Spinner, panel and button flags are shared state set
 * around each async call, with HTTP failures passed to a toast helper and other exceptions shown
 * as error toasts.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.ScomsInventory;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using static Allevik.Scoms.Shared.Helper.HandleException;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.Dialog;
using CYRODEX.Shared.Dtos.Auth;
using System.ComponentModel;

namespace Allevik.Scoms.Inventory.Components.Setup
{
    public partial class ItemCategoryComponent: ComponentBase
    {
        #region Injection
        [Inject]
        public IInventoryCategoryClient InventoryCategoryClient { get; set; }
        [Inject]
        public IJSRuntime JsRuntime { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }
        #endregion

        #region Parameters
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string? ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }
        #endregion

        #region Component Properties
        /// <summary>
        /// Filled by RefreshCategoriesAsync and stays null until a load succeeds.
        /// </summary>
        public List<DtoForCategory>? Categories { get; set; }
        /// <summary>
        /// The category in the panel: a new DtoForCategory when adding, or the copy fetched by id
        /// when editing. HandlePanelSubmitAsync submits this object.
        /// </summary>
        public DtoForCategory? Category { get; set; }
        public ScomsGridView<DtoForCategory>? CategoryGridView { get; set; }
        public bool ShowPanel { get; set; } = false;
        public string? PanelTitle { get; set; }
        public string? PrimaryButtonText { get; set; }
        public bool DisablePrimaryButton { get; set; }
        public DtoForSubMenus? SubMenu { get; set; }
        /// <summary>
        /// The name captured when the panel opens, which DisablePrimaryBtn compares against the
        /// edited name.
        /// </summary>
        public string? ExistingCategoryName { get; set; }
        /// <summary>
        /// Set from the JavaScript function "calculatePageSize" during initialization, so it is 0
        /// until then.
        /// </summary>
        public int PageSize { get; set; }
        public bool ShowSpinner { get; set; } = false;
        public bool ShowPanelSpinner { get; set; }
        #endregion

        #region Component Life Cycle Events
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                // Both paths get a leading slash, so an ApplicationUrl of "inventory" is passed as
                // "/inventory".
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

                await RefreshCategoriesAsync().ConfigureAwait(false);

                // The return inside try still runs finally, so the spinner clears on success as
                // well as on failure.
                return;
            }
            catch (HttpRequestException ex)
            {
                ex.HttpRequestException(ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
            }
        }

        #endregion

        #region Component Events
        /// <summary>
        /// Reloads the whole list, both at initialization and after a successful submit.
        /// </summary>
        private async Task RefreshCategoriesAsync()
        {
            try
            {
                ShowSpinner = true;

                Categories = await InventoryCategoryClient.GetCategoriesAsync().ConfigureAwait(false);

                return;
            }
            catch (HttpRequestException ex)
            {
                ex.HttpRequestException(ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
                // Not awaited. It queues a re-render through the renderer, because after
                // ConfigureAwait(false) this code may no longer run on the renderer's context.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// CategoryId above 0 means edit. With id 7 the title is "Edit Category", the button reads
        /// "Update" and the category is fetched. With 0 the panel shows "Add Category" and "Add"
        /// with a blank DTO.
        /// </summary>
        private async Task ShowCategoryPanelAsync(DtoForCategory category)
        {
            try
            {
                ShowPanel = true;
                ShowPanelSpinner = true;
                // Re-enabled on every open because a submit sets it to true.
                DisablePrimaryButton = false;
                PrimaryButtonText = category.CategoryId > 0 ? "Update" : "Add";
                PanelTitle = category.CategoryId > 0 ? "Edit Category" : "Add Category";
                Category = category.CategoryId > 0 ? await InventoryCategoryClient.GetCategoryAsync(category.CategoryId).ConfigureAwait(false) : new DtoForCategory();
                // Read with ?. so a null category leaves the baseline name null.
                ExistingCategoryName = Category?.CategoryName;
                return;
            }
            catch (HttpRequestException ex)
            {
                ShowPanel = false;
                ex.HttpRequestException(ToastService);
            }
            catch (Exception ex)
            {
                ShowPanel = false;
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // The panel spinner clears even when loading the category fails. The panel itself
                // is closed in that case.
                ShowPanelSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Opens the panel in add mode with a blank category.
        /// </summary>
        private async Task OnAddBtnClickedAsync()
        {
            await ShowCategoryPanelAsync(new DtoForCategory()).ConfigureAwait(false);
        }

        private async Task HandlePanelSubmitAsync(bool status)
        {
            // A false status means cancel, so the panel closes and nothing is sent.
            if (status is false)
            {
                ShowPanel = false;
                return;
            }

            try
            {
                DisablePrimaryButton = true;
                // Switches the label to progress text, such as "Updating..." for an existing
                // category.
                PrimaryButtonText = Category.CategoryId > 0 ? "Updating..." : "Adding...";

                var response = await InventoryCategoryClient.SubmitCategoryAsync(Category).ConfigureAwait(false);

                // On a failed response the server message is shown and the list is not reloaded.
                // The finally block still closes the panel.
                if (response.IsSuccess is false)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                await RefreshCategoriesAsync().ConfigureAwait(false);

                // The message is chosen from the CategoryId of the DTO that was sent.
                ToastService.ShowSuccess(Category.CategoryId > 0 ? "Category updated successfully" : "New category added successfully");

                return;
            }
            catch (HttpRequestException ex)
            {
                ex.HttpRequestException(ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // Runs on every submit path: success, failed response or exception.
                ShowPanel = false;
            }
        }

        /// <summary>
        /// Returns true when the trimmed current name equals the name at open. For example, "
        /// Tools" and "Tools" give true, and so do two null names.
        /// </summary>
        private bool DisablePrimaryBtn()
        {
            return string.Equals(ExistingCategoryName?.Trim(), Category?.CategoryName?.Trim(), StringComparison.CurrentCulture);
        }
        #endregion
    }
}
