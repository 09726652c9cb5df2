/*
 * Lists the examination setups for the current user year and office in a paged grid, filtered by
 * one exam type, and opens a side panel to add or edit a setup. Initialization reads office and
 * login data from browser local storage and loads the levels for the office type. It then fetches
 * every setup and selects the first level, which loads that level's classes and active exam types
 * and makes the first type the grid filter. The unfiltered list lives in ExaminationSetups, and
 * OnExaminationChanged derives FilteredExaminationSetups from it, so every reload and type change
 * goes through that method. The panel edits the shared ExaminationSetup instance, and a successful
 * submit reloads the list.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.Examinations;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.MultiSelectDropDown;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Examination.Components.Setup
{
    /// <summary>
    /// Has no markup template: all output comes from the hand-written BuildRenderTree at the end,
    /// so every field shown on screen is read there.
    /// </summary>
    public class ExaminationSetupComponent : ComponentBase
    {
        /// <summary>
        /// The framework sets injected properties before OnInitializedAsync runs; the
        /// null-forgiving defaults only quiet nullable warnings until then.
        /// </summary>
        [Inject] public ILevelsClient LevelsClient { get; set; } = null!;
        [Inject] public IStudentClassClient ClassClient { get; set; } = null!;
        [Inject] public JsInteropService JsInteropService { get; set; } = null!;
        [Inject] public IExaminationSetupClient ExaminationSetupClient { get; set; } = null!;
        [Inject] public IExamTypeService ExamTypeService { get; set; } = null!;
        [Inject] public IToastService ToastService { get; set; } = null!;
        [Inject] public ILocalStorageService LocalStorageService { get; set; } = null!;

        #region Parameter
        /// <summary>
        /// Used together with ApplicationUrl and MenuUrl to look up the submenu; a slash is
        /// prepended to each URL first, so "exam" is looked up as "/exam".
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string? ApplicationUrl { get; set; }
        [Parameter] public string? MenuUrl { get; set; }
        [Parameter] public string? TenantId { get; set; }
        /// <summary>
        /// When true, the header shows the fixed Refresh and Add buttons and every row gets an Edit
        /// button. When false, the header buttons come from SubMenu.Actions, and Edit needs the
        /// Update permission.
        /// </summary>
        [Parameter] public bool ShowStaticActions { get; set; }

        #endregion

        #region Normal Field
        /// <summary>
        /// Read from the "officeId" local storage key during initialization; the fetch and submit
        /// calls below take the office from ScomsConfig instead.
        /// </summary>
        public short OfficeId { get; set; }
        public List<DtoForExamType> ExamTypes { get; set; }
        /// <summary>
        /// Every setup for the user year and office, whatever the exam type; the grid never binds
        /// to it directly, only to the filtered copy below.
        /// </summary>
        public IEnumerable<DtoForExaminationSetup> ExaminationSetups { get; set; }
        /// <summary>
        /// Rebuilt as a new list on each filter change and bound as the grid's DataSource.
        /// </summary>
        public IEnumerable<DtoForExaminationSetup>? FilteredExaminationSetups { get; set; }
        /// <summary>
        /// The record open in the panel: fetched from the server for an edit, or a new instance for
        /// an add. The date handlers and the panel's exam type dropdown write into it before
        /// submit.
        /// </summary>
        public DtoForExaminationSetup? ExaminationSetup { get; set; }
        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree, so it stays null until the
        /// grid has rendered once; the search box calls into it.
        /// </summary>
        public ScomsGridView<DtoForExaminationSetup>? ExaminationSetupsGrid { get; set; }
        /// <summary>
        /// While true, the whole card is replaced by a spinner, but the dialog is still rendered.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;
        public bool ShowPanel { get; set; } = false;
        public string PanelTitle { get; set; }
        /// <summary>
        /// Set to "Add" or "Update" when the panel opens; HandlePanelSubmitAsync swaps in a
        /// progress label during the request and restores it afterwards.
        /// </summary>
        public string PrimaryButtonText { get; set; }
        /// <summary>
        /// True only while a submit is in flight. The dialog also receives the date and exam type
        /// checks on top of this flag.
        /// </summary>
        public bool DisablePrimaryButton { get; set; } = false;
        public DtoForSubMenus? SubMenu { get; set; }
        /// <summary>
        /// The grid reads PageSize!.Value. ShowSpinner is set before the first await of
        /// initialization, so the grid is not rendered before this is filled.
        /// </summary>
        [Parameter] public int? PageSize { get; set; }
        public DtoForOfficeDetail? OfficeDetail { get; set; }
        public List<DtoForLevels>? Levels { get; set; }
        /// <summary>
        /// The level chosen in the header; it decides which classes and exam types are loaded.
        /// </summary>
        public short LevelId { get; set; }
        public bool ShowPanelSpinner { get; set; }
        /// <summary>
        /// Supplies the StaffId stamped into CreatedBy and LastUpdatedBy on submit.
        /// </summary>
        public DtosForOrgnAuthResponse? AuthResponse { get; set; }
        /// <summary>
        /// The header's exam type filter. A new setup also takes it as its default exam type.
        /// </summary>
        public short ExamTypeId { get; set; }
        /// <summary>
        /// The single class shown when editing a setup. Submit sends it as a one-element ClassIds
        /// list.
        /// </summary>
        public short ClassId { get; set; }

        /// <summary>
        /// Classes of the current level, reloaded on each level change; both the single-class
        /// dropdown and the multi-select draw from it.
        /// </summary>
        public List<DtoForStudentClasses>? Classes { get; set; }
        /// <summary>
        /// Classes picked for a new setup. The "All Classes" checkbox fills it with every class id
        /// of the level, or empties it.
        /// </summary>
        public List<int> ClassIds { get; set; } = [];
        #endregion
        #region Lifecycle Methods
        /// <summary>
        /// The order matters: the submenu and page size come first, then storage values and levels.
        /// Setups are fetched before a level is chosen, and only then are classes and exam types
        /// loaded for the first level.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // The submenu supplies the Actions drawn as header buttons and the
                // OperationPermissions that decide whether rows get an Edit button.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                // The ??= keeps a PageSize given by the parent and asks the JavaScript helper only
                // when none was passed.
                PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                // Levels depend on the office type from stored office details. If that entry is
                // missing, dereferencing it throws, initialization stops here and the error toast
                // shows.
                Levels = await LevelsClient.GetLevelByTypeAsync((short)OfficeDetail.TypeId).ConfigureAwait(false);
                // At this point ExamTypeId is still 0 on first load, so this first filter only
                // matches setups whose exam type is 0.
                await RefreshExaminationSetupsAsync().ConfigureAwait(false);
                // The first level becomes the default. An empty list makes .Value throw, which
                // lands in the general catch, so no classes or exam types get loaded.
                await OnLevelChangedAsync((Levels.FirstOrDefault()?.LevelId)!.Value).ConfigureAwait(false);
                // Called again after OnLevelChangedAsync, because RefreshExaminationSetupsAsync
                // filtered with the ExamTypeId from before RefreshExamTypesAsync picked the first
                // active type, 0 on first load. RefreshExamTypesAsync already filtered on the new
                // id, so this filters on the same id once more.
                OnExaminationChanged(ExamTypeId);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared handler with the toast service; any other
                // exception only shows its message. The other methods below follow the same
                // pattern.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // Clearing the spinner in finally lets the card render even when a step above
                // failed.
                ShowSpinner = false;
            }
        }
        #endregion

        #region Service/API Calls
        /// <summary>
        /// Fetches all setups for ScomsConfig's year and office and reapplies the current exam type
        /// filter. Used at startup and after each successful submit.
        /// </summary>
        private async Task RefreshExaminationSetupsAsync()
        {
            try
            {
                ShowSpinner = true;
                ExaminationSetups = await ExaminationSetupClient.GetExaminationSetupsAsync(ScomsConfig.UserYear, ScomsConfig.OfficeId).ConfigureAwait(false);
                OnExaminationChanged(ExamTypeId);
                // The awaits use ConfigureAwait(false), so the code may resume off the renderer's
                // context; InvokeAsync marshals StateHasChanged back onto it. The finally block
                // renders again once the spinner is cleared.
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
                ShowSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Loads exam types for the current LevelId. It also backs the header Refresh button, and
        /// each call resets the filter to the first active type.
        /// </summary>
        private async Task RefreshExamTypesAsync()
        {
            try
            {
                ShowSpinner = true;
                ExamTypes = await ExamTypeService.GetAllExamTypesAsync(LevelId).ConfigureAwait(false);
                // Only active exam types are offered, and the first one becomes the default, the
                // grid filtered on it. If none are active, ExamTypeId becomes 0 and the grid
                // filter matches no setups that carry a real type.
                ExamTypes = ExamTypes.Where(x => x.IsActive).ToList();
                // Example: if the active types have ids 4 and 7 in that order, the filter becomes
                // 4 and the grid shows only type 4 setups.
                OnExaminationChanged((short)(ExamTypes.FirstOrDefault()?.ExamTypeId ?? 0));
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
        #endregion

        #region Panel Methods
        /// <summary>
        /// An Id above 0 means edit: the setup is fetched again from the server by id. Otherwise a
        /// new setup starts with the header's exam type, so with the filter on type 3 a new record
        /// starts as type 3.
        /// </summary>
        private async Task ShowExaminationSetupPanelAsync(DtoForExaminationSetup examinationSetup)
        {
            try
            {
                // These flags are set before the first await, so the render after the handler
                // yields already shows the open panel with its spinner.
                ShowPanel = true;
                ShowPanelSpinner = true;
                DisablePrimaryButton = false;

                PrimaryButtonText = examinationSetup.Id > 0 ? "Update" : "Add";
                PanelTitle = examinationSetup.Id > 0 ? "Edit Exam Setup" : "Add Exam Setup";

                ExaminationSetup = examinationSetup.Id > 0 ? await ExaminationSetupClient.GetExaminationSetupAsync(examinationSetup.Id).ConfigureAwait(false) : new() { ExamTypeId = ExamTypeId };
                if (ExaminationSetup.Id > 0)
                {
                    // Edit mode works with one class: only the first stored class id is kept, and
                    // an empty list gives 0.
                    ClassId = (short)ExaminationSetup.ClassIds.FirstOrDefault();
                }
            }
            catch (HttpRequestException ex)
            {
                // If loading fails, the panel closes instead of showing an empty form.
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
                ShowPanelSpinner = false;
                // Re-renders after the panel spinner is cleared, marshalled onto the renderer's
                // context as in the refresh method.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Receives the dialog's OnClose flag. False closes the panel without saving; true stamps
        /// audit, office and year fields and submits the open setup.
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
                // The label depends on mode, for example "Updating..." for an edit and "Adding..."
                // for a new record.
                PrimaryButtonText = ExaminationSetup.Id > 0 ? "Updating..." : "Adding...";

                if (ExaminationSetup.Id <= 0)
                {
                    // Creation fields are stamped only for new records. A missing StaffId makes
                    // .Value throw, which the general catch shows as a toast.
                    ExaminationSetup.CreatedBy = (AuthResponse?.EmployeeInfo?.StaffId)!.Value;
                    ExaminationSetup.CreatedDateTime = DateTime.UtcNow;
                }
                ExaminationSetup.LastUpdatedBy = (AuthResponse?.EmployeeInfo?.StaffId)!.Value;
                ExaminationSetup.LastUpdatedDateTime = DateTime.UtcNow;
                // Office and year come from the same ScomsConfig values the list fetch uses, so
                // the saved setup appears in the reload when its exam type matches the filter.
                ExaminationSetup.OfficeId = ScomsConfig.OfficeId;
                ExaminationSetup.YearId = ScomsConfig.UserYear;
                // An edit sends its single ClassId as a list (ClassId 5 becomes [5]); an add sends
                // the multi-select list.
                ExaminationSetup.ClassIds = ExaminationSetup.Id > 0 ? [(int)ClassId!] : ClassIds!;

                // This check runs after the fields are assigned. Returning leaves the panel open,
                // and the finally block still restores the button.
                if (ExaminationSetup.ClassIds == null || !ExaminationSetup.ClassIds.Any())
                {
                    ToastService.ShowError("Please select atleast one class.", true);
                    return;
                }
                var response = await ExaminationSetupClient.SubmitExaminationSetupAsync(ExaminationSetup!).ConfigureAwait(false);

                // A response that is not successful leaves the panel open and shows the server's
                // message.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                ToastService.ShowSuccess("Examination setup submitted successfully");
                // The panel closes first, then the list is fetched again and the current filter
                // reapplied.
                ShowPanel = false;

                await RefreshExaminationSetupsAsync().ConfigureAwait(false);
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
                // This runs on every exit path, including validation returns and failures, so the
                // button never stays disabled with a progress label.
                PrimaryButtonText = ExaminationSetup.Id > 0 ? "Update" : "Add";
                DisablePrimaryButton = false;
            }
        }
        #endregion

        #region UI Actions
        /// <summary>
        /// A blank setup has Id 0, which puts the panel into add mode.
        /// </summary>
        private async Task OnAddBtnClickedAsync()
        {
            await ShowExaminationSetupPanelAsync(new()).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the level, loads its classes, then reloads exam types, which also resets the grid
        /// filter. There is no catch here, so failures reach the caller; during initialization that
        /// caller's catch handles them.
        /// </summary>
        private async Task OnLevelChangedAsync(short levelId)
        {
            LevelId = levelId;
            // Classes are replaced before the exam types are fetched, so the panel's class
            // controls switch to the new level right away.
            Classes = await ClassClient.GetClassesAsync(levelId).ConfigureAwait(false);
            await RefreshExamTypesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Dates are strings parsed with NepaliDate for comparison. A start later than the stored
        /// end is rejected and not stored, so the previous start stays. With no end stored, any
        /// start is accepted.
        /// </summary>
        private void ReviewStartDateChanged(string date)
        {
            if (!string.IsNullOrWhiteSpace(ExaminationSetup!.ReviewEndDate) && NepaliDate.Parse(date) > NepaliDate.Parse(ExaminationSetup!.ReviewEndDate))
            {
                ToastService.ShowError("Review start date cannot be after review end date", true);
                return;
            }
            ExaminationSetup!.ReviewStartDate = date;
        }

        /// <summary>
        /// Mirrors the start check: an end earlier than the stored start is rejected and leaves the
        /// old end in place. An end equal to the start passes, because the test is strict.
        /// </summary>
        private void ReviewEndDateChanged(string date)
        {
            if (!string.IsNullOrWhiteSpace(ExaminationSetup!.ReviewStartDate) && NepaliDate.Parse(date) < NepaliDate.Parse(ExaminationSetup!.ReviewStartDate))
            {
                ToastService.ShowError("Review end date cannot be before review start date", true);
                return;
            }
            ExaminationSetup!.ReviewEndDate = date;
        }

        /// <summary>
        /// The published date is compared only with the review end, not the start. A date equal to
        /// the end is accepted.
        /// </summary>
        private void PublishedDateChanged(string date)
        {
            if (!string.IsNullOrWhiteSpace(ExaminationSetup!.ReviewEndDate) && NepaliDate.Parse(date) < NepaliDate.Parse(ExaminationSetup!.ReviewEndDate))
            {
                ToastService.ShowError("Published date cannot be before review end date", true);
                return;
            }
            ExaminationSetup!.PublishedDate = date;
        }

        /// <summary>
        /// The single place where the filter changes: it records the type and rebuilds the grid's
        /// list from the full set. The header dropdown calls it directly, with no server call.
        /// </summary>
        private void OnExaminationChanged(short examId)
        {
            ExamTypeId = examId;
            FilteredExaminationSetups = ExaminationSetups.Where(x => x.ExamTypeId == examId).ToList();
        }

        private void OnClassSelectionChanged(IEnumerable<int> classIds)
        {
            // The spread copies the selection into a new list, so ClassIds does not share the
            // caller's collection.
            ClassIds = [.. classIds];
        }

        private void AllClassesCheckedChanged(bool isChecked)
        {
            // Checking selects every class id of the current level; unchecking clears the
            // selection entirely rather than restoring an earlier partial pick.
            ClassIds = isChecked ? ([.. Classes.Select(x => x.ClassId)]) : [];
        }
        #endregion

        #region Rendering
        /// <summary>
        /// Sequence numbers are fixed literals tied to each source position so the renderer's diff
        /// can match frames between renders. When editing, give new calls new numbers rather than
        /// renumbering existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The spinner replaces only the card; the dialog after this if/else is built on every
            // render.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "card mt-1");
                builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header py-1 px-2");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex gap-1 align-items-center");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-flex gap-1 mt-md-auto");
                if (ShowStaticActions)
                {
                    builder.OpenComponent<ScomsButton>(10);
                    builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(12, "Title", "Refresh Exam Types");
                    builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshExamTypesAsync));
                    builder.AddAttribute(14, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(15, "<i class=\"fa fa-refresh\"></i>")));
                    builder.CloseComponent();

                    builder.OpenComponent<ScomsButton>(17);
                    builder.AddComponentParameter(18, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(19, "Title", "Add Exam Type");
                    builder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddBtnClickedAsync));
                    builder.AddAttribute(21, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(22, "<i class=\"fa fa-plus\"></i>")));
                    builder.CloseComponent();
                }
                else
                {
                    // Each submenu action becomes a button. Clicks are routed through
                    // ActionService with the action's Function, and Method decides whether the
                    // button is disabled. A null submenu yields no buttons.
                    foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                    {
                        builder.OpenComponent<ScomsButton>(23);
                        builder.AddComponentParameter(24, "Title", action.Title);
                        builder.AddComponentParameter(25, "TooltipPosition", TooltipPosition.Bottom);
                        builder.AddComponentParameter(26, "ButtonClass", action.ButtonClass);
                        builder.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => ActionService.HandleActionClick(this, action?.Function))));
                        builder.AddComponentParameter(28, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                        builder.AddAttribute(29, "ChildContent", (RenderFragment)(iconBuilder =>
                        {
                            iconBuilder.OpenElement(30, "i");
                            iconBuilder.AddAttribute(31, "class", action?.Icon);
                            iconBuilder.CloseElement();
                        }));
                        builder.CloseComponent();
                    }
                }
                builder.CloseElement();
                // In the flex row this auto-margin spacer pushes the level, exam type and search
                // controls to the right.
                builder.AddMarkupContent(32, "<div class=\"mx-auto\"></div>");

                builder.OpenElement(33, "div");
                builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(34);
                builder.AddComponentParameter(35, "Label", "Level");
                builder.AddComponentParameter(36, "EnableFilter", true);
                builder.AddComponentParameter(37, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
                builder.AddComponentParameter(38, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
                builder.AddComponentParameter(39, "FloatingLabel", true);
                builder.AddComponentParameter(40, "SelectedValue", LevelId);
                // Choosing a level reloads classes and exam types from the server and resets the
                // exam type filter.
                builder.AddComponentParameter(41, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
                builder.AddComponentParameter(42, "Placeholder", "Level");
                builder.AddComponentParameter(43, "DataSource", (IEnumerable<DtoForLevels>?)Levels);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(45, "div");
                builder.OpenComponent<ScomsDropdownList<short, DtoForExamType>>(46);
                builder.AddComponentParameter(47, "Label", "Exam Type");
                builder.AddComponentParameter(48, "EnableFilter", true);
                builder.AddComponentParameter(49, "FloatingLabel", true);
                builder.AddComponentParameter(50, "GetItemValue", new Func<DtoForExamType, short>(item => (short)item.ExamTypeId));
                builder.AddComponentParameter(51, "GetItemText", new Func<DtoForExamType, string>(item => item.ExamType));
                builder.AddComponentParameter(52, "SelectedValue", ExamTypeId);
                // Choosing an exam type only filters the list already loaded.
                builder.AddComponentParameter(53, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, new Action<short>(OnExaminationChanged)));
                builder.AddComponentParameter(54, "Placeholder", "Exam Type");
                builder.AddComponentParameter(55, "DataSource", (IEnumerable<DtoForExamType>)ExamTypes);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(59);
                builder.AddComponentParameter(60, "Placeholder", "Search");
                // Search text goes straight to the captured grid, which searches its own data
                // source, currently the filtered list.
                builder.AddComponentParameter(61, "OnInput", EventCallback.Factory.Create<string>(this, new Action<string>(e => ExaminationSetupsGrid!.Search(e))));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<ScomsGridView<DtoForExaminationSetup>>(62);
                // The grid shows only the filtered setups, so switching exam type also changes
                // what the search can find.
                builder.AddComponentParameter(63, "DataSource", FilteredExaminationSetups);
                builder.AddComponentParameter(64, "PageSize", PageSize!.Value);
                builder.AddComponentParameter(65, "EnablePagination", true);
                builder.AddComponentParameter(66, "EnableSorting", true);
                builder.AddAttribute(67, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(68);
                    gridBuilder.AddAttribute(69, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(70);
                        columnsBuilder.AddComponentParameter(71, "Field", "ClassName");
                        columnsBuilder.AddComponentParameter(72, "Heading", "Class");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(74);
                        columnsBuilder.AddComponentParameter(75, "Field", "ExaminationType");
                        columnsBuilder.AddComponentParameter(76, "Heading", "Examination Type");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(78);
                        columnsBuilder.AddComponentParameter(79, "Field", "ReviewStartDate");
                        columnsBuilder.AddComponentParameter(80, "Heading", "Review Start Date");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(82);
                        columnsBuilder.AddComponentParameter(83, "Field", "ReviewEndDate");
                        columnsBuilder.AddComponentParameter(84, "Heading", "Review End Date");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(86);
                        columnsBuilder.AddComponentParameter(87, "Field", "PublishedDate");
                        columnsBuilder.AddComponentParameter(88, "Heading", "Published Date");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(90);
                        columnsBuilder.AddComponentParameter(91, "Heading", "Action");
                        // The row arrives as object and is cast back to the setup type. Edit
                        // appears when the submenu grants Update or static actions are on.
                        columnsBuilder.AddAttribute(92, "Template", (RenderFragment<object>)(context => actionBuilder =>
                        {
                            var examSetup = context as DtoForExaminationSetup;
                            if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true || ShowStaticActions)
                            {
                                actionBuilder.OpenComponent<ScomsButton>(93);
                                actionBuilder.AddComponentParameter(94, "Title", "Edit");
                                actionBuilder.AddComponentParameter(95, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowExaminationSetupPanelAsync(examSetup!)));
                                actionBuilder.AddComponentParameter(96, "ButtonClass", "border-0 text-brand-color");
                                actionBuilder.AddAttribute(97, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(98, "<i class=\"fa fa-edit\"></i>")));
                                actionBuilder.CloseComponent();
                            }
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Stores the grid instance after it renders, which is how ExaminationSetupsGrid
                // gets set.
                builder.AddComponentReferenceCapture(99, value => ExaminationSetupsGrid = (ScomsGridView<DtoForExaminationSetup>)value);
                builder.CloseComponent();
            }

            // The dialog stays in the tree; ShowPanel controls whether it is shown.
            builder.OpenComponent<ScomsDialog>(100);
            builder.AddComponentParameter(101, "ShowAsPanel", true);
            builder.AddComponentParameter(102, "Width", "400px");
            builder.AddComponentParameter(103, "PrimaryButtonText", PrimaryButtonText);
            // The primary button stays disabled during submit or until all three dates are filled
            // and the exam type is positive. Example: a new setup with only review dates set
            // remains disabled until a published date is picked.
            builder.AddComponentParameter(104, "DisablePrimaryButton", DisablePrimaryButton
                || string.IsNullOrWhiteSpace(ExaminationSetup?.ReviewStartDate)
                || string.IsNullOrWhiteSpace(ExaminationSetup?.ReviewEndDate)
                || string.IsNullOrWhiteSpace(ExaminationSetup?.PublishedDate)
                || ExaminationSetup?.ExamTypeId <= 0);
            // Both the primary action and closing come through OnClose, with the bool telling
            // HandlePanelSubmitAsync whether to save.
            builder.AddComponentParameter(105, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
            builder.AddComponentParameter(106, "ShowDialog", ShowPanel);
            builder.AddAttribute(107, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(108, PanelTitle)));
            builder.AddAttribute(109, "ChildContent", (RenderFragment)(panelBuilder =>
            {
                // While the setup is loading, the panel shows only a spinner; the early return
                // skips the form, which reads ExaminationSetup.
                if (ShowPanelSpinner)
                {
                    panelBuilder.OpenComponent<ScomsSpinner>(110);
                    panelBuilder.CloseComponent();
                    return;
                }

                panelBuilder.OpenElement(111, "div");
                panelBuilder.OpenElement(112, "div");
                panelBuilder.AddAttribute(113, "class", "mb-1");
                // An edit shows a single-class dropdown bound to ClassId. An add shows the All
                // Classes checkbox plus a multi-select bound to ClassIds.
                if (ExaminationSetup!.Id > 0)
                {
                    panelBuilder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(114);
                    panelBuilder.AddComponentParameter(115, "Label", "Class");
                    panelBuilder.AddComponentParameter(116, "EnableFilter", true);
                    panelBuilder.AddComponentParameter(117, "EnableRequiredSymbol", true);
                    panelBuilder.AddComponentParameter(118, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
                    panelBuilder.AddComponentParameter(119, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
                    panelBuilder.AddComponentParameter(120, "Placeholder", "Class");
                    panelBuilder.AddComponentParameter(121, "DataSource", (IEnumerable<DtoForStudentClasses>?)Classes);
                    panelBuilder.AddComponentParameter(122, "SelectedValue", ClassId);
                    panelBuilder.AddComponentParameter(123, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, new Action<short>(value => ClassId = value)));
                    panelBuilder.CloseComponent();
                }
                else
                {
                    panelBuilder.OpenElement(124, "div");
                    panelBuilder.OpenComponent<ScomsCheckbox>(125);
                    panelBuilder.AddComponentParameter(126, "Label", "All Classes");
                    panelBuilder.AddComponentParameter(127, "CheckedChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(AllClassesCheckedChanged)));
                    // The checkbox state is derived rather than stored. With 3 classes and 3
                    // selected it shows checked; with no classes and an empty selection 0 equals
                    // 0, so it also shows checked.
                    panelBuilder.AddComponentParameter(128, "Checked", ClassIds.Count == Classes!.Count);
                    panelBuilder.CloseComponent();
                    panelBuilder.CloseElement();

                    panelBuilder.OpenComponent<ScomsMultiSelectDropdown<int, DtoForStudentClasses>>(129);
                    panelBuilder.AddComponentParameter(130, "ShowFooter", true);
                    panelBuilder.AddComponentParameter(131, "ShowCheckbox", true);
                    panelBuilder.AddComponentParameter(132, "DataSource", (IEnumerable<DtoForStudentClasses>)Classes);
                    panelBuilder.AddComponentParameter(133, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
                    panelBuilder.AddComponentParameter(134, "GetItemValue", new Func<DtoForStudentClasses, int>(item => item.ClassId));
                    panelBuilder.AddComponentParameter(135, "Label", "Classes");
                    panelBuilder.AddComponentParameter(136, "Placeholder", "Classes");
                    panelBuilder.AddComponentParameter(137, "SelectedValues", (IEnumerable<int>)ClassIds);
                    panelBuilder.AddComponentParameter(138, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<int>>(this, new Action<IEnumerable<int>>(OnClassSelectionChanged)));
                    panelBuilder.AddComponentParameter(139, "EnableFilter", true);
                    panelBuilder.CloseComponent();
                }
                panelBuilder.CloseElement();

                panelBuilder.OpenElement(141, "div");
                panelBuilder.AddAttribute(142, "class", "mb-1");
                panelBuilder.OpenComponent<ScomsDropdownList<short, DtoForExamType>>(143);
                panelBuilder.AddComponentParameter(144, "Label", "Exam Type");
                panelBuilder.AddComponentParameter(145, "EnableFilter", true);
                panelBuilder.AddComponentParameter(146, "EnableRequiredSymbol", true);
                panelBuilder.AddComponentParameter(147, "GetItemValue", new Func<DtoForExamType, short>(item => (short)item.ExamTypeId));
                panelBuilder.AddComponentParameter(148, "GetItemText", new Func<DtoForExamType, string>(item => item.ExamType));
                panelBuilder.AddComponentParameter(149, "Placeholder", "Exam Type");
                panelBuilder.AddComponentParameter(150, "DataSource", (IEnumerable<DtoForExamType>)ExamTypes);
                // The panel's exam type is bound to the record being edited, not to the header
                // filter. Changing it here does not refilter the grid.
                panelBuilder.AddComponentParameter(151, "SelectedValue", ExaminationSetup.ExamTypeId);
                panelBuilder.AddComponentParameter(152, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, new Action<short>(value => ExaminationSetup.ExamTypeId = value)));
                panelBuilder.CloseComponent();
                panelBuilder.CloseElement();

                panelBuilder.OpenElement(154, "div");
                panelBuilder.AddAttribute(155, "class", "mb-1");
                panelBuilder.AddMarkupContent(156, "<label class=\"scoms-label\">Review Start Date<span class=\"text-danger\">*</span></label>");
                // Each picker reports through its validator, and SelectedDate passes back whatever
                // the validator last stored.
                panelBuilder.OpenComponent<DatePickerComponent>(157);
                panelBuilder.AddComponentParameter(158, "OnSelect", EventCallback.Factory.Create<string>(this, new Action<string>(ReviewStartDateChanged)));
                panelBuilder.AddComponentParameter(159, "SelectedDate", ExaminationSetup.ReviewStartDate);
                panelBuilder.CloseComponent();
                panelBuilder.CloseElement();

                panelBuilder.OpenElement(161, "div");
                panelBuilder.AddAttribute(162, "class", "mb-1");
                panelBuilder.AddMarkupContent(163, "<label class=\"scoms-label\">Review End Date<span class=\"text-danger\">*</span></label>");
                panelBuilder.OpenComponent<DatePickerComponent>(164);
                panelBuilder.AddComponentParameter(165, "OnSelect", EventCallback.Factory.Create<string>(this, new Action<string>(ReviewEndDateChanged)));
                panelBuilder.AddComponentParameter(166, "SelectedDate", ExaminationSetup.ReviewEndDate);
                panelBuilder.CloseComponent();
                panelBuilder.CloseElement();

                panelBuilder.OpenElement(168, "div");
                panelBuilder.AddAttribute(169, "class", "mb-1");
                panelBuilder.AddMarkupContent(170, "<label class=\"scoms-label\">Published Date<span class=\"text-danger\">*</span></label>");
                panelBuilder.OpenComponent<DatePickerComponent>(171);
                // Published date selections go through PublishedDateChanged, which checks them
                // only against the review end date.
                panelBuilder.AddComponentParameter(172, "OnSelect", EventCallback.Factory.Create<string>(this, new Action<string>(PublishedDateChanged)));
                panelBuilder.AddComponentParameter(173, "SelectedDate", ExaminationSetup.PublishedDate);
                panelBuilder.CloseComponent();
                panelBuilder.CloseElement();
                panelBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        #endregion
    }
}
