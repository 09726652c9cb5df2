/*
 * Drives the book-editor setup screen: initialization resolves the submenu, asks JavaScript for a
 * grid page size and loads the editor list. Opening the panel loads or creates an editor and
 * snapshots its four editable fields. Submitting sends the editor to the editor client, reloads
 * the list and closes the panel. The panel must be opened before it is submitted, because submit
 * assumes Editor is set. DisablePrimaryBtn compares the current fields against that snapshot.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Library.Components.Setup
{
    public partial class EditorsComponent : ComponentBase
    {
        #region Injected Properties
        [Inject]
        public IJSRuntime? JsRuntime { get; set; }

        [Inject]
        public IToastService ToastService { get; set; } = default!;

        [Inject]
        public IEditorClient EditorClient { get; set; } = default!;
        #endregion

        #region Component Parameters
        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string? ApplicationUrl { get; set; }
        [Parameter]
        public string? MenuUrl { get; set; }
        #endregion

        #region Public Properties
        /// <summary>
        /// Null until the first successful load, and it stays null if that load fails.
        /// </summary>
        public List<DtoForBookEditor>? Editors { get; set; }
        public DtoForBookEditor? Editor { get; set; }
        public ScomsGridView<DtoForBookEditor>? EditorGridView { get; set; }
        public bool ShowPanel { get; set; }
        public string? PanelTitle { get; set; }
        public string? PrimaryButtonText { get; set; }
        public bool DisablePrimaryButton { get; set; }
        public CYRODEX.Shared.Dtos.Auth.DtoForSubMenus? SubMenu { get; set; }
        /// <summary>
        /// Snapshot taken in ShowEditorPanelAsync and compared field by field in DisablePrimaryBtn.
        /// </summary>
        public string? ExistingEditorName { get; set; }
        public string? ExistingAddress { get; set; }
        public string? ExistingPhoneNo { get; set; }
        public string? ExistingEmail { get; set; }
        /// <summary>
        /// Filled from the JavaScript function calculatePageSize during initialization.
        /// </summary>
        public int PageSize { get; set; }
        public bool ShowPanelSpinner { get; set; }
        public bool ShowSpinner { get; set; } = false;
        #endregion

        #region Lifecycle Methods
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                // Both route segments get a leading slash, so ApplicationUrl "library" is passed
                // as "/library".
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                PageSize = await JsRuntime!.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                // RefreshEditorsAsync catches its own errors, so a failed load is toasted there
                // rather than in the catch blocks below.
                await RefreshEditorsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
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

        #region Private Methods
        private async Task RefreshEditorsAsync()
        {
            try
            {
                ShowSpinner = true;
                Editors = await EditorClient.GetEditorsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
                // Rendering is requested through InvokeAsync because ConfigureAwait(false) may
                // resume this code off the renderer's context.
                InvokeAsync(StateHasChanged);
            }
        }

        private async Task ShowEditorPanelAsync(DtoForBookEditor editor)
        {
            try
            {
                ShowPanel = true;
                ShowPanelSpinner = true;
                DisablePrimaryButton = false;

                // An EditorId above zero selects edit mode; anything else selects add mode. For
                // example, EditorId 5 gives "Update", "Edit Editor" and a server fetch, while 0
                // gives "Add" and a blank editor.
                PrimaryButtonText = editor.EditorId > 0 ? "Update" : "Add";
                PanelTitle=editor.EditorId > 0 ? "Edit Editor" : "Add Editor";
                Editor = editor.EditorId > 0 ? await EditorClient.GetEditorAsync(editor.EditorId).ConfigureAwait(false) : new DtoForBookEditor();
                // Null-conditional reads keep the snapshot null if the fetch returned no editor.
                ExistingEditorName = Editor?.EditorName;
                ExistingAddress = Editor?.Address;
                ExistingPhoneNo = Editor?.PhoneNo;
                ExistingEmail = Editor?.Email;
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowPanelSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        private async Task OnAddBtnClickedAsync()
        {
            // Goes through the same panel path with a fresh editor, so the add-or-edit choice
            // depends on that object's EditorId.
            await ShowEditorPanelAsync(new DtoForBookEditor()).ConfigureAwait(false);
        }

        private async Task HandlePanelSubmitAsync(bool status)
        {
            // A false status means the panel was cancelled, so it closes without saving.
            if (!status)
            {
                ShowPanel = false;
                return;
            }

            try
            {
                DisablePrimaryButton = true;
                // Editor is assumed non-null here, which holds only after ShowEditorPanelAsync has
                // run.
                PrimaryButtonText=Editor!.EditorId > 0 ? "Updating..." : "Adding...";

                var response = await EditorClient.SubmitEditorAsync(Editor).ConfigureAwait(false);
                // On a rejected submit the method returns early, but the finally block still
                // closes the panel.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                // The list is reloaded before the success toast, so the grid shows the saved
                // editor.
                await RefreshEditorsAsync().ConfigureAwait(false);
                ToastService.ShowSuccess(Editor.EditorId > 0 ? "Editor updated successfully" : "New editor added successfully");
            }

            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // Once a submit is attempted, the panel closes whether it succeeded, was rejected
                // or threw.
                ShowPanel = false;
            }
        }

        private bool DisablePrimaryBtn()
        {
            // Returns true only when all four trimmed fields match the snapshot. For example, "Ann
            // " and "Ann" count as equal, two nulls are equal, but null and "" are not.
            return string.Equals(ExistingEditorName?.Trim(), Editor?.EditorName?.Trim(), StringComparison.CurrentCulture)
                    && string.Equals(ExistingAddress?.Trim(), Editor?.Address?.Trim(), StringComparison.CurrentCulture)
                    && string.Equals(ExistingPhoneNo?.Trim(), Editor?.PhoneNo?.Trim(), StringComparison.CurrentCulture)
                    && string.Equals(ExistingEmail?.Trim(), Editor?.Email?.Trim(), StringComparison.CurrentCulture);

        }
        #endregion
    }
}
