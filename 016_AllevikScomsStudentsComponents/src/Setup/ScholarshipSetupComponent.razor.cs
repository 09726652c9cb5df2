/*
 * Lists scholarship types in a paged, sortable, searchable grid and lets the user add, edit and
 * delete them through a side panel and a confirmation dialog. On start it finds the sub-menu,
 * settles the page size, reads the stored organisation auth data and loads the list. Every change
 * goes through ScholarshipTypeClient.SubmitScholarshipAsync. A successful change reloads the whole
 * list with RefreshScholarshipTypesAsync, so the grid always shows server data and never a locally
 * patched copy. BuildRenderTree turns the shared UI-state properties into markup. The event
 * handlers change those same properties, which then drive the next render.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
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

namespace Allevik.Scoms.Students.Components.Setup
{
    public class ScholarshipSetupComponent : ComponentBase
    {
        #region Injected Services
        /// <summary>
        /// Supplies the dynamic page size when the parent does not pass PageSize.
        /// </summary>
        [Inject] public JsInteropService JsInteropService { get; set; }
        /// <summary>
        /// Holds the organisation auth data under the "orgnInfo" key, which is read once at
        /// start-up.
        /// </summary>
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public IScholarshipTypeClient ScholarshipTypeClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        #endregion

        #region Public Parameters
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string? ApplicationUrl { get; set; }
        [Parameter] public string? MenuUrl { get; set; }
        [Parameter] public string? TenantId { get; set; }
        [Parameter] public bool ShowStaticActions { get; set; }
        /// <summary>
        /// Optional from the parent; when null, OnInitializedAsync fills it from JavaScript, and
        /// the grid later reads PageSize.Value.
        /// </summary>
        [Parameter] public int? PageSize { get; set; }
        #endregion

        #region Component Data Properties
        /// <summary>
        /// Working copy bound to the panel's text boxes. For an edit it is a fresh server copy, so
        /// typing does not alter the grid row until the save succeeds and the list reloads.
        /// </summary>
        public DtoForScholarshipType ScholarshipType { get; set; } = new();
        /// <summary>
        /// Backs the grid and the duplicate-name check in HandlePanelSubmitAsync. It is replaced as
        /// a whole on every refresh.
        /// </summary>
        public List<DtoForScholarshipType> ScholarshipTypes { get; set; } = [];
        #endregion

        #region UI State Properties
        /// <summary>
        /// While true, the grid is replaced by a spinner, so the grid component is removed and then
        /// recreated and captured again.
        /// </summary>
        public bool ShowSpinner { get; set; }
        public bool ShowPanel { get; set; } = false;
        public string PanelTitle { get; set; } = "Add Scholarship";
        public string PrimaryButtonText { get; set; } = "Add";
        public bool DisablePrimaryButton { get; set; } = false;
        #endregion

        #region Grid and Navigation
        /// <summary>
        /// Starts as a plain instance so the search box has a target before the first render. The
        /// reference capture in BuildRenderTree replaces it with the rendered grid.
        /// </summary>
        public Allevik.Scoms.Shared.Components.Grid.ScomsGridView<DtoForScholarshipType> ScholarshipTypesGridView { get; set; } = new();
        public DtoForSubMenus? SubMenu { get; set; }
        #endregion

        #region Panel and Authorization
        public bool ShowPanelSpinner { get; set; } = false;
        /// <summary>
        /// Snapshot of the loaded Type and Description. DisablePrimaryBtn compares the working copy
        /// against it to detect unsaved changes.
        /// </summary>
        public string? ExistingScholarshipTypeName { get; set; }
        public string? ExistingDescription { get; set; }
        public bool ShowDeleteConfirmationDialog { get; set; } = false;
        public bool DisableDeleteConfirmationDialogPrimaryBtn { get; set; } = false;
        public string DeleteConfirmationDialogPrimaryBtnText { get; set; } = "Delete";
        /// <summary>
        /// Row chosen for deletion. It is the same object instance that the grid row holds, and its
        /// Type appears in the confirmation text.
        /// </summary>
        public DtoForScholarshipType? SelectedScholarshipType { get; set; }
        #endregion

        #region Authorization
        /// <summary>
        /// Supplies EmployeeInfo.StaffId, which is stamped into CreatedBy and UpdatedBy on save.
        /// </summary>
        public DtosForOrgnAuthResponse? AuthResponse { get; set; }

        #endregion
        #region Lifecycle Methods
        /// <summary>
        /// Runs once per component instance. The inner RefreshScholarshipTypesAsync sets and clears
        /// the spinner itself, and the outer finally clears it again if an earlier step threw.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                // Initialize page dimensions
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                // Asks JavaScript only when the parent gave no PageSize; a value passed by the
                // parent is kept.
                PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);

                // Read before the list loads so the auth data is ready by the time the user can
                // press Save.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                // Load existing scholarship-types
                await RefreshScholarshipTypesAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures are routed to the shared helper. Any other exception falls to the
                // next catch and shows its message as a toast.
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
        #endregion
        #region CRUD Operations

        /// <summary>
        /// Reloads the full list from the server. It is called at start-up, by the refresh button,
        /// and after each successful save or delete. Errors become toasts and leave the previous
        /// list in place.
        /// </summary>
        private async Task RefreshScholarshipTypesAsync()
        {
            try
            {
                ShowSpinner = true;
                ScholarshipTypes = await ScholarshipTypeClient.GetScholarshipsAsync().ConfigureAwait(false);
                // Requests a render on the renderer's context, because ConfigureAwait(false) means
                // this code may not be on that context.
                InvokeAsync(StateHasChanged);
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
                // Renders again after the spinner flag clears, so the grid replaces the spinner on
                // both success and failure.
                InvokeAsync(StateHasChanged);
            }
        }


        #endregion
        #region Panel Management
        /// <summary>
        /// Builds a DTO with Id 0 only so ShowScholarshipTypePanelAsync takes its Add branch. That
        /// branch then discards this object and creates its own empty DTO.
        /// </summary>
        private async Task AddBtnClickedAsync()
        {
            DtoForScholarshipType scholarship = new()
            {
                Id = 0,

            };

            await ShowScholarshipTypePanelAsync(scholarship).ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the panel with its spinner showing, then picks Add or Edit from Id &gt; 0. For
        /// example, Id 5 sets "Update" and "Edit Scholarship" and fetches record 5, while Id 0 sets
        /// "Add" and "Add Scholarship" and starts from an empty DTO.
        /// </summary>
        private async Task ShowScholarshipTypePanelAsync(DtoForScholarshipType scholarshipType)
        {
            try
            {
                ShowPanel = true;
                ShowPanelSpinner = true;
                PrimaryButtonText = scholarshipType.Id > 0 ? "Update" : "Add";
                PanelTitle = scholarshipType.Id > 0 ? "Edit Scholarship" : "Add Scholarship";

                ScholarshipType = scholarshipType.Id > 0
                    ? await ScholarshipTypeClient.GetScholarshipAsync((short)scholarshipType.Id).ConfigureAwait(false)
                    : new DtoForScholarshipType();

                DisablePrimaryButton = false;

                // The snapshot is taken after the load. For a new item both values are null, which
                // makes DisablePrimaryBtn return true until the user types.
                ExistingScholarshipTypeName = ScholarshipType?.Type;
                ExistingDescription = ScholarshipType?.Description;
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
                ShowPanelSpinner = false;
            }
        }
        /// <summary>
        /// Returns true when the trimmed Type and Description both equal the snapshot. For example,
        /// loaded "Merit" edited to "Merit " still counts as unchanged, and two nulls count as
        /// equal.
        /// </summary>
        private bool DisablePrimaryBtn()
        {
            return string.Equals(ScholarshipType?.Type?.Trim(), ExistingScholarshipTypeName?.Trim(), StringComparison.CurrentCulture) &&
                   string.Equals(ScholarshipType?.Description?.Trim(), ExistingDescription?.Trim(), StringComparison.CurrentCulture);
        }

        private async Task OpenScholarshipTypePanel(DtoForScholarshipType scholarship)
        {
            await ShowScholarshipTypePanelAsync(scholarship).ConfigureAwait(false);
        }
        /// <summary>
        /// Called by the panel dialog's OnClose. A false status only hides the panel, while true
        /// validates and saves.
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

                // Blocks a second submit while the request runs; the finally block turns the
                // button back on.
                DisablePrimaryButton = true;
                PrimaryButtonText = ScholarshipType.Id > 0 ? "Updating..." : "Adding...";

                // Check if scholarship-type name already exists
                if (ScholarshipTypes.Any(x => x.Id != ScholarshipType.Id && string.Equals(x.Type, ScholarshipType.Type, StringComparison.OrdinalIgnoreCase)))
                {
                    ToastService.ShowError("Scholarship type already exists");

                    // Returning inside try still runs finally, which resets the button text and
                    // enables the button again. The panel stays open so the user can correct the
                    // name.
                    return;
                }

                // Creation stamps are written only for new records; updates keep the stored
                // creator.
                if (ScholarshipType.Id <= 0)
                {
                    ScholarshipType.CreatedBy = (short)AuthResponse?.EmployeeInfo?.StaffId!;
                    ScholarshipType.CreatedDateTime = DateTime.UtcNow;
                }

                // The update stamps are written for both new and edited records, using UTC time.
                ScholarshipType.UpdatedBy = (short)AuthResponse?.EmployeeInfo?.StaffId!;
                ScholarshipType.UpdatedDateTime = DateTime.UtcNow;

                CYRODEX.Shared.Dtos.Response.Response response = await ScholarshipTypeClient.SubmitScholarshipAsync(ScholarshipType).ConfigureAwait(false);

                // A reply whose IsSuccess is false is shown as an error and leaves the panel open
                // with the user's input intact.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);

                    return;
                }

                ToastService.ShowSuccess(ScholarshipType?.Id > 0 ? "Scholarship type updated successfully" : "New Scholarship type added successfully");

                // The panel closes before the reload, so the user sees the grid refresh behind it.
                ShowPanel = false;
                await RefreshScholarshipTypesAsync().ConfigureAwait(false);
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
                DisablePrimaryButton = false;
                // The finally block recomputes the labels from the current Id, so the panel text
                // is right again after any exit path.
                PrimaryButtonText = ScholarshipType.Id > 0 ? "Update" : "Add";
                PanelTitle = ScholarshipType.Id > 0 ? "Edit Scholarship" : "Add Scholarship";
            }
        }

        #endregion
        #region Delete Operations

        /// <summary>
        /// Only records the row and opens the dialog. Resetting the button state clears anything
        /// left over from an earlier delete.
        /// </summary>
        private void OpenDeleteConfirmationDialog(DtoForScholarshipType scholarshipType)
        {
            SelectedScholarshipType = scholarshipType;
            ShowDeleteConfirmationDialog = true;
            DisableDeleteConfirmationDialogPrimaryBtn = false;
            DeleteConfirmationDialogPrimaryBtnText = "Delete";
        }

        /// <summary>
        /// Called by the delete dialog's OnClose. A false status only hides the dialog, while true
        /// runs the deletion.
        /// </summary>
        private async Task DeleteScholarshipTypeAsync(bool status)
        {
            if (!status)
            {
                ShowDeleteConfirmationDialog = false;
                return;
            }

            try
            {
                DisableDeleteConfirmationDialogPrimaryBtn = true;
                DeleteConfirmationDialogPrimaryBtnText = "Deleting...";

                // Deletion is expressed by setting IsDeleted on the row object and sending it
                // through the same submit call used for saves. The flag is set on the instance the
                // grid shows.
                SelectedScholarshipType.IsDeleted = true;
                CYRODEX.Shared.Dtos.Response.Response response = await ScholarshipTypeClient.SubmitScholarshipAsync(SelectedScholarshipType).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);

                    return;
                }
                ToastService.ShowSuccess("Scholarship type deleted successfully");
                // The dialog closes only on success; after an error it stays open with its button
                // enabled again by finally.
                ShowDeleteConfirmationDialog = false;
                await RefreshScholarshipTypesAsync().ConfigureAwait(false);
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
                DisableDeleteConfirmationDialogPrimaryBtn = false;
                DeleteConfirmationDialogPrimaryBtnText = "Delete";
            }
        }
        #endregion
        #region Rendering

        /// <summary>
        /// Builds the markup by hand. Each sequence number is a fixed literal so Blazor can match
        /// elements between renders. New entries need their own unique constant, and existing
        /// numbers should not be reused or generated in loops.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Occupations")));
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card mt-1");
            builder.AddAttribute(5, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card-header py-1 px-2");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex gap-1 flex-wrap align-items-center");

            // With ShowStaticActions the page shows its own Refresh and Add buttons; otherwise the
            // buttons come from the sub-menu's configured actions.
            if (ShowStaticActions)
            {
                builder.OpenComponent<ScomsButton>(10);
                builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(12, "Title", "Refresh Scholarships");
                builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshScholarshipTypesAsync));
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(15, "<i class=\"fa fa-refresh\"></i>")));
                builder.CloseComponent();

                builder.OpenComponent<ScomsButton>(16);
                builder.AddComponentParameter(17, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(18, "Title", "Add Scholarship");
                builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddBtnClickedAsync));
                builder.AddAttribute(20, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(21, "<i class=\"fa fa-upload\"></i>")));
                builder.CloseComponent();
            }
            else
            {
                // A missing sub-menu or action list yields no buttons rather than an exception.
                foreach (DtoForActions action in SubMenu?.Actions ?? new List<DtoForActions>())
                {
                    builder.OpenComponent<ScomsButton>(22);
                    // Title and Icon are read through a cast to DtoForMenuDetails, while
                    // ButtonClass, Function and Method are read from the action directly.
                    builder.AddComponentParameter(23, "Title", ((DtoForMenuDetails?)action)?.Title);
                    builder.AddComponentParameter(24, "ButtonClass", action?.ButtonClass);
                    builder.AddComponentParameter(25, "TooltipPosition", TooltipPosition.Bottom);
                    // Each action's click handler and disabled state are delegated to
                    // ActionService, passing this component and the action's Function or Method.
                    builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ActionService.HandleActionClick(this, action?.Function); }));
                    builder.AddComponentParameter(27, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(28, "ChildContent", (RenderFragment)(icon =>
                    {
                        icon.OpenElement(29, "i");
                        icon.AddAttribute(30, "class", ((DtoForMenuDetails?)action)?.Icon);
                        icon.CloseElement();
                    }));
                    builder.CloseComponent();
                }
            }

            builder.AddMarkupContent(31, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(32, "div");
            builder.OpenComponent<ScomsTextBox>(33);
            builder.AddComponentParameter(34, "Placeholder", "Search");
            // Each keystroke is passed to the grid currently held in ScholarshipTypesGridView.
            builder.AddComponentParameter(35, "OnInput", EventCallback.Factory.Create<string>(this, value => { ScholarshipTypesGridView.Search(value); }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The spinner and the grid share one slot, so the grid only exists while no load is
            // running.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(36);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ScomsGridView<DtoForScholarshipType>>(37);
                builder.AddComponentParameter(38, "DataSource", ScholarshipTypes);
                builder.AddComponentParameter(39, "EnablePagination", true);
                builder.AddComponentParameter(40, "PageSize", PageSize.Value);
                builder.AddComponentParameter(41, "EnableSorting", true);
                builder.AddComponentParameter(42, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridColumns>(43);
                    grid.AddAttribute(44, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(45);
                        columns.AddComponentParameter(46, "Heading", "Scholarship Type");
                        columns.AddComponentParameter(47, "Field", "Type");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(48);
                        columns.AddComponentParameter(49, "Heading", "Description");
                        columns.AddComponentParameter(50, "Field", "Description");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(51);
                        // The action column has no Field. Its template receives each row as object
                        // and casts it back to the DTO for the button handlers.
                        columns.AddAttribute(52, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            DtoForScholarshipType? scholarshipType = context as DtoForScholarshipType;

                            // Edit shows when the sub-menu grants the Edit permission, or whenever
                            // static actions are on.
                            if (((DtoForMenuDetails?)SubMenu)?.OperationPermissions?.Contains(PermissionType.Edit) == true || ShowStaticActions)
                            {
                                cell.OpenComponent<ScomsButton>(53);
                                cell.AddComponentParameter(54, "Title", "Edit Scholarship Type");
                                cell.AddComponentParameter(55, "ButtonClass", "brand-color m-0 p-0");
                                cell.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenScholarshipTypePanel(scholarshipType)));
                                cell.AddAttribute(57, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(58, "<i class=\"fa fa-edit\"></i>")));
                                cell.CloseComponent();
                            }

                            // Delete follows the same rule, using the Delete permission.
                            if (((DtoForMenuDetails?)SubMenu)?.OperationPermissions?.Contains(PermissionType.Delete) == true || ShowStaticActions)
                            {
                                cell.OpenComponent<ScomsButton>(59);
                                cell.AddComponentParameter(60, "Title", "Delete Scholarship Type");
                                cell.AddComponentParameter(61, "ButtonClass", "text-danger m-0 p-0");
                                cell.AddComponentParameter(62, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteConfirmationDialog(scholarshipType)));
                                cell.AddAttribute(63, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(64, "<i class=\"fa fa-trash\"></i>")));
                                cell.CloseComponent();
                            }
                        }));
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Captures the rendered grid so the search box calls Search on the live instance.
                builder.AddComponentReferenceCapture(65, grid => ScholarshipTypesGridView = (ScomsGridView<DtoForScholarshipType>)grid);
                builder.CloseComponent();
            }

            builder.OpenComponent<ScomsDialog>(66);
            builder.AddComponentParameter(67, "ShowAsPanel", true);
            builder.AddComponentParameter(68, "Width", "300px");
            builder.AddComponentParameter(69, "PrimaryButtonText", PrimaryButtonText);
            // The Save button is disabled while a submit runs, when Type is blank or whitespace,
            // or when nothing differs from the loaded values.
            builder.AddComponentParameter(70, "DisablePrimaryButton", DisablePrimaryButton || string.IsNullOrWhiteSpace(ScholarshipType?.Type) || DisablePrimaryBtn());
            // The panel reports true or false through OnClose, and HandlePanelSubmitAsync treats
            // false as dismissal.
            builder.AddComponentParameter(71, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
            builder.AddComponentParameter(72, "ShowDialog", ShowPanel);
            builder.AddAttribute(73, "Title", (RenderFragment)(title => title.AddContent(74, PanelTitle)));
            builder.AddAttribute(75, "ChildContent", (RenderFragment)(panel =>
            {
                // While an edit record loads, the panel shows a spinner instead of the text boxes.
                if (ShowPanelSpinner)
                {
                    panel.OpenComponent<ScomsSpinner>(76);
                    panel.CloseComponent();
                }
                else
                {
                    panel.OpenElement(77, "div");
                    panel.AddAttribute(78, "class", "mb-1");
                    panel.OpenComponent<ScomsTextBox>(79);
                    panel.AddComponentParameter(80, "FloatingLabel", true);
                    panel.AddComponentParameter(81, "Label", "Scholarship Type");
                    panel.AddComponentParameter(82, "Placeholder", "Scholarship Type");
                    panel.AddComponentParameter(83, "EnableRequiredSymbol", true);
                    panel.AddComponentParameter(84, "Value", ScholarshipType.Type);
                    // Typing writes straight into the working copy, and the resulting render
                    // re-evaluates the Save button's disabled state.
                    panel.AddComponentParameter(85, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ScholarshipType.Type = value));
                    panel.CloseComponent();
                    panel.CloseElement();

                    panel.OpenElement(86, "div");
                    panel.AddAttribute(87, "class", "mb-1");
                    panel.OpenComponent<ScomsTextBox>(88);
                    panel.AddComponentParameter(89, "FloatingLabel", true);
                    panel.AddComponentParameter(90, "Label", "Description");
                    panel.AddComponentParameter(91, "Placeholder", "Description");
                    panel.AddComponentParameter(92, "Multiline", true);
                    panel.AddComponentParameter(93, "MultilineRow", "3");
                    panel.AddComponentParameter(94, "Value", ScholarshipType.Description);
                    panel.AddComponentParameter(95, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ScholarshipType.Description = value));
                    panel.CloseComponent();
                    panel.CloseElement();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<ScomsDialog>(96);
            builder.AddComponentParameter(97, "Width", "%00px");
            builder.AddComponentParameter(98, "PrimaryButtonText", DeleteConfirmationDialogPrimaryBtnText);
            builder.AddComponentParameter(99, "DisablePrimaryButton", DisableDeleteConfirmationDialogPrimaryBtn);
            // The delete dialog reports through OnClose the same way, and
            // DeleteScholarshipTypeAsync treats false as cancel.
            builder.AddComponentParameter(100, "OnClose", EventCallback.Factory.Create<bool>(this, DeleteScholarshipTypeAsync));
            builder.AddComponentParameter(101, "ShowDialog", ShowDeleteConfirmationDialog);
            builder.AddAttribute(102, "Title", (RenderFragment)(title => title.AddContent(103, "Confirmation")));
            builder.AddAttribute(104, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenElement(105, "p");
                dialog.AddContent(106, "Are you sure you want to delete ");
                // Shows the chosen row's Type, or nothing when no row has been selected yet.
                dialog.AddContent(107, SelectedScholarshipType?.Type);
                dialog.AddContent(108, " ?");
                dialog.CloseElement();
            }));
            builder.CloseComponent();
        }
        #endregion
    }
}
