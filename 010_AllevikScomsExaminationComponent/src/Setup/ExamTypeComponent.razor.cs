using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Examination.Components.Setup
{
    /// <summary>
    /// Exam Type component for managing the exam types.
    /// </summary>
    public class ExamTypeComponent : ComponentBase
    {
        #region Injectables
        /// <summary>
        /// Sets the <see cref="ILevelsClient"/> instance to request from Levels API endpoint.
        /// </summary>
        [Inject]
        public ILevelsClient LevelsClient { get; set; } = null!;

        /// <summary>
        /// Sets the JS Interop service to interact with JavaScript functions.
        /// </summary>
        [Inject]
        public JsInteropService JsInteropService { get; set; } = null!;

        /// <summary>
        /// Sets the <see cref="IExamTypeService"/> instance to manage exam types.
        /// </summary>
        [Inject]
        public IExamTypeService ExamTypeService { get; set; } = null!;

        /// <summary>
        /// Sets the <see cref="IToastService"/> instance to manage the toast messages.
        /// </summary>
        [Inject]
        public IToastService ToastService { get; set; } = null!;

        /// <summary>
        /// Sets the <see cref="ILocalStorageService"/> instance to manage local storage.
        /// </summary>
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = null!;
        #endregion
        #region Parameters
        /// <summary>
        /// Gets or sets the submenu ID.
        /// </summary>
        [Parameter]
        public Guid SubMenuId { get; set; }

        /// <summary>
        /// Gets or sets the Current Application Url to lazy load the child assemblies.
        /// </summary>
        [Parameter]
        public string? ApplicationUrl { get; set; }

        /// <summary>
        /// Gets or sets the url of menu to get the submenu.
        /// </summary>
        [Parameter]
        public string? MenuUrl { get; set; }

        /// <summary>
        /// Gets or sets the tenant ID to specify the tenant for operations.
        /// </summary>
        [Parameter]
        public string? TenantId { get; set; }

        /// <summary>
        /// Gets or sets whether show static toolbar actions or not.
        /// </summary>
        [Parameter]
        public bool ShowStaticActions { get; set; } = false;

        /// <summary>
        /// Gets or sets the page size to control the number of items displayed in the grid.
        /// </summary>
        [Parameter]
        public int? PageSize { get; set; }
        #endregion
        #region Variables
        /// <summary>
        /// Represents an ID for office the object.
        /// </summary>
        public short OfficeId { get; set; }

        /// <summary>
        /// Represents a collection of exam types available in the system.
        /// </summary>
        public List<DtoForExamType>? ExamTypes { get; set; }

        /// <summary>
        /// Represents an exam type that is to be added or updated.
        /// </summary>
        public DtoForExamType? ExamType { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ScomsGridView{TRow}"/> instance for managing the exam type grid.
        /// </summary>
        public ScomsGridView<DtoForExamType>? ExamTypeGrid { get; set; }

        /// <summary>
        /// Determines whether the loading indicator for fetching exam types should be displayed.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;

        /// <summary>
        /// Determines whether the exam type panel should be shown or not.
        /// </summary>
        public bool ShowPanel { get; set; } = false;

        /// <summary>
        /// Gets or sets the <see cref="DtoForSubMenus"/> instance for managing the submenu details.
        /// </summary>
        public DtoForSubMenus? SubMenu { get; set; }

        /// <summary>
        /// Gets or sets the title of the panel.
        /// </summary>
        public string? PanelTitle { get; set; }

        /// <summary>
        /// Gets or sets the primary button text for submitting.
        /// </summary>
        public string? PrimaryButtonText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the primary button is disabled or not.
        /// </summary>
        public bool DisablePrimaryButton { get; set; }

        /// <summary>
        /// Gets or sets the existing exam type name.
        /// </summary>
        public string? ExistingExamName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the existing exam type is active or not.
        /// </summary>
        public bool ExistingIsActive { get; set; }

        /// <summary>
        /// Gets or sets an <see cref="DtoForOfficeDetail"/> instance for managing office details.
        /// </summary>
        public DtoForOfficeDetail? OfficeDetail { get; set; }

        /// <summary>
        /// Gets or sets the list of levels available.
        /// </summary>
        public List<DtoForLevels>? Levels { get; set; }

        /// <summary>
        /// Gets or sets the level ID.
        /// </summary>
        public short LevelId { get; set; } = 0;

        /// <summary>
        /// Gets or sets a value indicating whether the panel spinner is shown or not.
        /// </summary>
        public bool ShowPanelSpinner { get; set; } = false;
        #endregion
        #region Lifecycle
        /// <summary>
        /// Executes asynchronous Exam Types component initialization logic and loads exam types.
        /// </summary>
        /// <returns>
        /// A <see cref="Task"/> that represents the initialization process.
        /// </returns>
        protected async override Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                // The parent can supply the page size. Only when it doesn't is the size read from
                // the browser. The grid later reads PageSize!.Value, so it must hold a value by
                // the time the spinner clears.
                PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                // The office details must be read before the levels, because the level query is
                // filtered by the office's type.
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                Levels = await LevelsClient.GetLevelByTypeAsync((short)OfficeDetail.TypeId).ConfigureAwait(false);
                // The first level returned becomes the initial selection. Both the dropdown's
                // selected value and the exam type query below use it.
                LevelId = (short)Levels.FirstOrDefault()?.LevelId;
                // This shares the ShowSpinner flag with this method. The refresh switches the flag
                // off in its own finally block, and the finally block below switches it off again.
                await RefreshExamTypesAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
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

        /// <summary>
        /// Refreshes the list of exam types by fetching them from the <see cref="ExamTypeService"/>.
        /// </summary>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        private async Task RefreshExamTypesAsync()
        {
            try
            {
                ShowSpinner = true;
                ExamTypes = await ExamTypeService.GetAllExamTypesAsync(LevelId).ConfigureAwait(false);
                // The list is replaced outside a UI event handler, so a render is requested
                // explicitly to show the new rows.
                InvokeAsync(StateHasChanged);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // This runs on success and failure alike, so a failed fetch still brings the
                // toolbar and grid back.
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Handles the search operation for exam types based on the search keyword.
        /// </summary>
        /// <param name="value">
        /// Identifies the keyword (value) to be filtered against the data grid
        /// </param>
        public void ExamTypesSearch(string value)
        {
            // ExamTypeGrid is filled by the reference capture when the grid renders. The grid is
            // not rendered while the spinner is shown.
            ExamTypeGrid!.Search(value);
        }

        /// <summary>
        /// Displays the Exam Types panel for adding or updating an exam type.
        /// </summary>
        /// <param name="examType">
        /// <see cref="DtoForExamType"/> instance used to identify which exam type to be added or updated.
        /// If is an empty instance then add else update the existing one
        /// </param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        private async Task ShowExamTypesPanelAsync(DtoForExamType examType)
        {
            try
            {
                // The panel opens first with its own spinner, so the user sees it while an
                // existing exam type is fetched.
                ShowPanel = true;
                ShowPanelSpinner = true;
                DisablePrimaryButton = false;
                // An ExamTypeID above zero means an existing record to edit. Zero, as in the empty
                // instance from the Add button, means a new one.
                PrimaryButtonText = examType.ExamTypeId > 0 ? "Update" : "Add";
                PanelTitle = examType.ExamTypeId > 0 ? "Edit Exam Type" : "Add Exam Type";
                // Editing loads a fresh copy from the service instead of using the grid row, so
                // edits in the panel don't touch the row shown in the grid. A new record starts
                // under the currently selected level and as active.
                ExamType = examType.ExamTypeId > 0 ? await ExamTypeService.GetExamTypeAsync((short)examType.ExamTypeId).ConfigureAwait(false) : new DtoForExamType()
                {
                    LevelId = LevelId,
                    IsActive = true
                };
                // A snapshot of the name and status as loaded. DisablePrimaryBtn compares the
                // panel's values against it to tell whether anything changed.
                ExistingExamName = ExamType?.ExamType;
                ExistingIsActive = (bool)ExamType?.IsActive;
            }
            catch (HttpRequestException ex)
            {
                ShowPanel = false;
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ShowPanel = false;
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // The panel spinner always clears, even if loading failed, so the panel never
                // stays stuck on a spinner.
                ShowPanelSpinner = false;
            }
        }

        /// <summary>
        /// Handles the click event of grid row and displays the Exam Types panel.
        /// </summary>
        /// <param name="examType">
        /// Identifies the exam type that should be modified.
        /// </param>
        /// <returns>
        /// A <see cref="Task"/> representing the asynchronous operation.
        /// </returns>
        private async Task HandleRowSelectAsync(DtoForExamType examType) => await ShowExamTypesPanelAsync(examType).ConfigureAwait(false);

        /// <summary>
        /// Handles the submission of the Exam Type panel.
        /// </summary>
        /// <param name="status">
        /// Identify if the exam type should be added or updated.
        /// When the status is <see langword="false"/>, the panel will be closed
        /// </param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        private async Task HandlePanelSubmitAsync(bool status)
        {
            // The dialog reports false when it is closed without submitting, so nothing is sent.
            if (!status) 
            {
                ShowPanel = false;
                return;
            }
            bool keepPanelOpen = false;
            try
            {
                // Disabling the button blocks a second click while the request is in flight. The
                // label shows the pending action, such as "Adding..." for a new record.
                DisablePrimaryButton = true;
                PrimaryButtonText = ExamType!.ExamTypeId > 0 ? "Updating..." : "Adding...";
                // Surrounding spaces are removed before sending, so " Final " is saved as "Final".
                // This matches the trimmed comparison in DisablePrimaryBtn.
                ExamType!.ExamType = ExamType?.ExamType?.Trim();
                var response = await ExamTypeService.SubmitExamTypeAsync(ExamType!).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    // The panel stays open with the user's input so it can be corrected.
                    keepPanelOpen = true;
                    DisablePrimaryButton = false;
                    PrimaryButtonText = ExamType!.ExamTypeId > 0 ? "Update" : "Add";
                    return;
                }
                // The grid is reloaded from the service instead of being patched locally, so it
                // shows the stored state after the change.
                await RefreshExamTypesAsync().ConfigureAwait(false);
                // The message is chosen from ExamTypeID on the submitted instance, the same test
                // that chose the button text.
                ToastService.ShowSuccess(ExamType!.ExamTypeId > 0 ? "Exam type updated successfully" : "Exam type added successfully");
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // The panel closes on every path after a submit attempt, success or an exception,
                // except a response the API rejected.
                ShowPanel = keepPanelOpen;
            }
        }

        /// <summary>
        /// Determines whether the primary button should be disabled.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the existing exam type name, status matches with the input exam type; otherwise, <c>false</c>.
        /// </returns>
        private bool DisablePrimaryBtn()
        {
            // The check ignores case and surrounding spaces. For example, a stored "Mid Term" and
            // a typed " mid term " count as the same name. The button is disabled only when both
            // the name and the active flag are unchanged.
            return string.Equals(ExistingExamName?.Trim(), ExamType?.ExamType?.Trim(), StringComparison.OrdinalIgnoreCase)
                && ExistingIsActive == ExamType?.IsActive;
        }

        /// <summary>
        /// Handles the click event of Add Exam Type button.
        /// </summary>
        /// <returns>
        /// A <see cref="Task"/> representing the asynchronous operation.
        /// </returns>
        private async Task OnAddBtnClickedAsync() => await ShowExamTypesPanelAsync(new DtoForExamType()).ConfigureAwait(false);

        /// <summary>
        /// Handles the change event of the level dropdown.
        /// </summary>
        /// <param name="levelId">
        /// <see cref="short"/> instance used to identify the level.
        /// </param>
        /// <returns>
        /// A <see cref="Task"/> representing the asynchronous operation.
        /// </returns>
        private async Task OnLevelChangedAsync(short levelId)
        {
            // The selection is stored before the refresh because the refresh queries by LevelId.
            LevelId = levelId;
            await RefreshExamTypesAsync().ConfigureAwait(false);
        }
        #endregion
        #region Rendering
        /// <summary>
        /// Renders the toolbar, the exam type grid and the exam type panel.
        /// </summary>
        /// <param name="builder">
        /// The <see cref="RenderTreeBuilder"/> that receives the rendered content.
        /// </param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While loading, the spinner replaces the toolbar and grid. The dialog below is
            // rendered in both cases, so its state is kept.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                // Sequence numbers are fixed literals for each source position. The renderer diffs
                // by them, so they must stay unique and must not change at runtime.
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "card mt-1");
                builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header py-1 px-2");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex gap-1 align-items-center");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-flex gap-1");
                // With static actions, a fixed Refresh and Add pair is shown. Otherwise the
                // buttons come from the submenu's configured actions.
                if (ShowStaticActions)
                {
                    builder.OpenComponent<ScomsButton>(10);
                    builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(12, "Title", "Refresh Exam Types");
                    builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshExamTypesAsync));
                    builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(15, "<i class=\"fa fa-refresh\"></i>")));
                    builder.CloseComponent();
                    builder.OpenComponent<ScomsButton>(17);
                    builder.AddComponentParameter(18, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(19, "Title", "Add Exam Type");
                    builder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddBtnClickedAsync));
                    builder.AddComponentParameter(21, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(22, "<i class=\"fa fa-plus\"></i>")));
                    builder.CloseComponent();
                }
                else
                {
                    // A missing submenu or a submenu with no actions renders no buttons.
                    foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                    {
                        // Every loop pass reuses the same sequence numbers. That is allowed
                        // because each pass produces a sibling component frame.
                        builder.OpenComponent<ScomsButton>(23);
                        builder.AddComponentParameter(24, "Title", action.Title);
                        builder.AddComponentParameter(25, "TooltipPosition", TooltipPosition.Bottom);
                        builder.AddComponentParameter(26, "ButtonClass", action.ButtonClass);
                        // The action's Function and Method values are passed to ActionService,
                        // which decides what the click runs and whether the button is disabled.
                        builder.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                        builder.AddComponentParameter(28, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                        builder.AddComponentParameter(29, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenElement(30, "i");
                            content.AddAttribute(31, "class", action?.Icon);
                            content.CloseElement();
                        }));
                        builder.CloseComponent();
                    }
                }
                builder.CloseElement();
                builder.OpenElement(33, "div");
                builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(34);
                builder.AddComponentParameter(35, "EnableFilter", true);
                builder.AddComponentParameter(36, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
                builder.AddComponentParameter(37, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
                // The selected value is fed back from LevelId, and changes go through
                // OnLevelChangedAsync, which reloads the grid for that level.
                builder.AddComponentParameter(38, "SelectedValue", LevelId);
                builder.AddComponentParameter(39, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
                builder.AddComponentParameter(40, "Placeholder", "Level");
                builder.AddComponentParameter(41, "DataSource", Levels);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(42, "<div class=\"mx-auto\"></div>");
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(45);
                builder.AddComponentParameter(46, "Placeholder", "Search");
                builder.AddComponentParameter(47, "OnInput", EventCallback.Factory.Create<string>(this, ExamTypesSearch));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Search, sorting and paging act on the loaded list through the grid. Only a level
                // change or a refresh queries the service again.
                builder.OpenComponent<ScomsGridView<DtoForExamType>>(48);
                builder.AddComponentParameter(49, "DataSource", ExamTypes);
                builder.AddComponentParameter(50, "PageSize", PageSize!.Value);
                builder.AddComponentParameter(51, "EnablePagination", true);
                builder.AddComponentParameter(52, "EnableSorting", true);
                builder.AddComponentParameter(53, "ChildContent", (RenderFragment)(gridContent =>
                {
                    gridContent.OpenComponent<GridColumns>(54);
                    gridContent.AddComponentParameter(55, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(56);
                        columns.AddComponentParameter(57, "Field", "ExamType");
                        columns.AddComponentParameter(58, "Heading", "Exam Type");
                        columns.CloseComponent();
                        columns.OpenComponent<GridColumn>(60);
                        columns.AddComponentParameter(61, "Field", "IsActive");
                        columns.AddComponentParameter(62, "Heading", "Status");
                        // Status is shown as a badge from IsActive instead of the raw boolean.
                        columns.AddComponentParameter(63, "Template", (RenderFragment<object>)(context => status =>
                        {
                            var examType = context as DtoForExamType;
                            if (examType!.IsActive)
                            {
                                status.AddMarkupContent(64, "<span class=\"badge brand-background-color\">Active</span>");
                            }
                            else
                            {
                                status.AddMarkupContent(65, "<span class=\"badge bg-secondary\">In Active</span>");
                            }
                        }));
                        columns.CloseComponent();
                        columns.OpenComponent<GridColumn>(67);
                        columns.AddComponentParameter(68, "Heading", "Action");
                        columns.AddComponentParameter(69, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var examType = context as DtoForExamType;
                            // The edit button appears only with the Update permission on the
                            // submenu or in static-action mode. A missing submenu or permission
                            // list counts as no permission.
                            if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true || ShowStaticActions)
                            {
                                cell.OpenElement(70, "button");
                                cell.AddAttribute(71, "title", "Edit");
                                cell.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleRowSelectAsync(examType!)));
                                cell.AddAttribute(73, "class", "border-0 text-brand-color");
                                cell.AddMarkupContent(74, "<i class=\"fa fa-edit\"></i>");
                                cell.CloseElement();
                            }
                        }));
                        columns.CloseComponent();
                    }));
                    gridContent.CloseComponent();
                }));
                // The captured reference is what ExamTypesSearch calls into.
                builder.AddComponentReferenceCapture(75, value => ExamTypeGrid = (ScomsGridView<DtoForExamType>)value);
                builder.CloseComponent();
            }

            builder.OpenComponent<ScomsDialog>(76);
            builder.AddComponentParameter(77, "ShowAsPanel", true);
            builder.AddComponentParameter(78, "Width", "300px");
            builder.AddComponentParameter(79, "PrimaryButtonText", PrimaryButtonText);
            // Submit is disabled while a submit is pending, when the name is empty or whitespace,
            // or when nothing differs from the loaded values.
            builder.AddComponentParameter(80, "DisablePrimaryButton", DisablePrimaryButton || string.IsNullOrWhiteSpace(ExamType?.ExamType) || DisablePrimaryBtn());
            builder.AddComponentParameter(81, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
            builder.AddComponentParameter(82, "ShowDialog", ShowPanel);
            // The title is read at render time, so it follows PanelTitle as set when the panel
            // opens.
            builder.AddComponentParameter(83, "Title", (RenderFragment)(title => title.AddContent(84, PanelTitle)));
            builder.AddComponentParameter(85, "ChildContent", (RenderFragment)(panel =>
            {
                // The form is hidden until the exam type is ready, because its fields dereference
                // ExamType.
                if (ShowPanelSpinner)
                {
                    panel.OpenComponent<ScomsSpinner>(86);
                    panel.CloseComponent();
                }
                else
                {
                    panel.OpenComponent<ScomsTextBox>(87);
                    panel.AddComponentParameter(88, "FloatingLabel", true);
                    panel.AddComponentParameter(89, "Label", "Exam Type");
                    panel.AddComponentParameter(90, "EnableRequiredSymbol", true);
                    panel.AddComponentParameter(91, "Placeholder", "Exam Type");
                    // Input is limited to letters by the text box's AlphabetsOnly option.
                    panel.AddComponentParameter(92, "AlphabetsOnly", true);
                    panel.AddComponentParameter(93, "Value", ExamType!.ExamType);
                    // Typing updates the working copy directly. The snapshot in ExistingExamName
                    // stays as loaded for the change check.
                    panel.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ExamType!.ExamType = value));
                    panel.CloseComponent();
                    panel.OpenElement(96, "div");
                    panel.AddAttribute(97, "class", "mt-2");
                    panel.OpenElement(98, "input");
                    panel.AddAttribute(99, "id", "isActive");
                    panel.AddAttribute(100, "type", "checkbox");
                    panel.AddAttribute(101, "checked", BindConverter.FormatValue(ExamType!.IsActive));
                    // The binder writes the checkbox state back into IsActive.
                    // SetUpdatesAttributeName marks "checked" as updated by this handler, so the
                    // renderer keeps it in step with the browser's own toggling.
                    panel.AddAttribute(102, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => ExamType!.IsActive = value, ExamType!.IsActive));
                    panel.SetUpdatesAttributeName("checked");
                    panel.CloseElement();
                    panel.AddMarkupContent(104, "<label for=\"isActive\">Active</label>");
                    panel.CloseElement();
                }
            }));
            builder.CloseComponent();
        }
        #endregion
    }
}
