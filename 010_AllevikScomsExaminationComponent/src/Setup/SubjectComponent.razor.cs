/*
 * Shows and edits the subjects of one level, and copies the current year's subjects to the
 * following year. OnInitializedAsync reads the sub-menu, the page size and three local-storage
 * entries, loads the levels for the office type, picks the first level and then loads its
 * subjects. The level dropdown, the refresh button and every successful save or year move reload
 * the list through RefreshSubjectsAsync. ShowSubjectPanelAsync fills Subject and its baseline
 * values, and HandlePanelSubmitAsync validates and saves it when the panel closes. BuildRenderTree
 * builds the markup by hand and reads this shared state on every render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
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
    public class SubjectComponent : ComponentBase
    {
        /// <summary>
        /// Supplies the level list for the dropdown. It is called once, with the office type read
        /// from local storage.
        /// </summary>
        [Inject] public CYRODEX.Client.Interface.General.ILevelsClient LevelsClient { get; set; }
        [Inject] public JsInteropService JsInteropService { get; set; }
        [Inject] public ISubjectService SubjectService { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; }
        /// <summary>
        /// Used with ApplicationUrl and MenuUrl to look up the sub-menu. That sub-menu supplies the
        /// action buttons and the edit permission.
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        [Parameter] public string TenantId { get; set; }
        /// <summary>
        /// When true, the fixed Refresh and Add buttons replace the menu-driven actions, and the
        /// edit button shows without checking permissions.
        /// </summary>
        [Parameter] public bool ShowStaticActions { get; set; }

        /// <summary>
        /// A value set by the parent is kept. Only a null value is filled from JsInteropService
        /// during initialization.
        /// </summary>
        [Parameter] public int? PageSize { get; set; }

        /// <summary>
        /// Holds the subjects of the selected LevelId only. Duplicate checks and generated codes
        /// depend on this list alone.
        /// </summary>
        public List<DtoForSubject> Subjects { get; set; }
        /// <summary>
        /// The subject bound to the panel's text boxes. The ValueChanged callbacks write into it
        /// directly as the user types.
        /// </summary>
        public DtoForSubject Subject { get; set; }
        /// <summary>
        /// Set by the component reference capture when the grid renders. Until then it is null, and
        /// SubjectsSearch depends on it.
        /// </summary>
        public ScomsGridView<DtoForSubject> SubjectGrid { get; set; }
        public List<DtoForLevels> Levels { get; set; }
        /// <summary>
        /// The level currently selected in the dropdown. A saved subject is given this level.
        /// </summary>
        public short LevelId { get; set; }
        public bool ShowSpinner { get; set; }
        public bool ShowPanel { get; set; }
        public string PanelTitle { get; set; }
        public string PrimaryButtonText { get; set; }
        /// <summary>
        /// Set to true while a save is in flight. The dialog also disables its primary button for
        /// other conditions, combined at render time.
        /// </summary>
        public bool DisablePrimaryButton { get; set; }
        public List<string> ErrorMessage { get; set; } = new();
        public DtoForSubMenus SubMenu { get; set; }
        public bool ShowPanelSpinner { get; set; }
        /// <summary>
        /// Baseline values recorded when the panel opens. DisablePrimaryBtn compares them with the
        /// current input to find out whether anything changed.
        /// </summary>
        public string ExistingSubjectName { get; set; }
        public string ExistingSubjectCode { get; set; }
        public bool ShowMoveToNextYearConfirmation { get; set; }
        public bool DisableMoveToNextYearConfirmationPrimaryBtn { get; set; }
        public string MoveToNextYearConfirmationPrimaryText { get; set; }
        /// <summary>
        /// Read from local storage. The confirmation text looks up the current year and the next
        /// year in this list.
        /// </summary>
        public List<DtoForYear> Years { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }

        /// <summary>
        /// The steps run in a fixed order because each one needs the one before it. The level query
        /// needs the office type, the default LevelId needs the level list, and the subject load
        /// needs LevelId.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // A slash is put in front of both URL segments before the lookup.
                SubMenu = MenuService.GetSubMenu('/' + ApplicationUrl, '/' + MenuUrl, SubMenuId);
                // ??= calls the JavaScript page-size helper only when the parent gave no PageSize.
                // This leaves the grid with a value that BuildRenderTree later reads through
                // PageSize.Value.
                PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
                Years = await LocalStorageService.GetItemAsync<List<DtoForYear>>("years").ConfigureAwait(false);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                    .ConfigureAwait(false);
                var officeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails")
                    .ConfigureAwait(false);

                // The office's TypeId is cast to short for the level query.
                Levels = await LevelsClient.GetLevelByTypeAsync((short)officeDetail.TypeId).ConfigureAwait(false);
                // The first level returned becomes the default selection.
                LevelId = Levels.FirstOrDefault().LevelId;
                // RefreshSubjectsAsync has its own try/finally, so it already clears the spinner.
                // The finally below clears it again in case an earlier step failed.
                await RefreshSubjectsAsync().ConfigureAwait(false);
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
                // Clearing the spinner in finally means the page leaves the loading state whether
                // initialization succeeded or failed.
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Replaces Subjects with the subjects of the current LevelId and requests re-renders
        /// around the load. Errors go to the toast service, and the previous list is left as it
        /// was.
        /// </summary>
        private async Task RefreshSubjectsAsync()
        {
            try
            {
                ShowSpinner = true;
                // The whole list is replaced, not merged. Grid rows and duplicate checks therefore
                // reflect only the level just loaded.
                Subjects = await SubjectService.SubjectsAsync(LevelId).ConfigureAwait(false);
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
                // Requesting StateHasChanged through InvokeAsync schedules the re-render on the
                // renderer's context. This matters because the awaits above use
                // ConfigureAwait(false).
                ShowSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Passes the search text straight to the grid, which does the filtering.
        /// </summary>
        public void SubjectsSearch(string value)
        {
            SubjectGrid.Search(value);
        }

        /// <summary>
        /// A SubjectId above zero means edit. In that case a fresh copy is fetched by id. Any other
        /// value starts a blank subject with a generated code.
        /// </summary>
        private async Task ShowSubjectPanelAsync(DtoForSubject subject)
        {
            try
            {
                // The panel opens before loading, so its own spinner shows while the fetch runs.
                ShowPanel = true;
                ShowPanelSpinner = true;
                // The button text and the title are chosen by the same SubjectId test as the data
                // source.
                PrimaryButtonText = subject.SubjectId > 0 ? "Update" : "Add";
                PanelTitle = subject.SubjectId > 0 ? "Edit Subject" : "Add Subject";
                // The id is cast to short for the fetch.
                Subject = subject.SubjectId > 0
                    ? await SubjectService.SubjectAsync((short)subject.SubjectId).ConfigureAwait(false)
                    : new DtoForSubject();
                // On edit, the code is taken from the grid row passed in, not from the fetched
                // copy. On add, it comes from GenerateSubjectCode.
                Subject.SCode = subject.SubjectId > 0 ? subject.SCode : GenerateSubjectCode();
                DisablePrimaryButton = false;
                
                // These baselines make the Update button start disabled. For a new subject, the
                // name baseline is empty while SubjectName is null. The two are not equal, so
                // DisablePrimaryBtn returns false, but the empty-name rule still disables the
                // button.
                ExistingSubjectCode = Subject?.SCode ?? string.Empty;
                ExistingSubjectName = Subject?.SubjectName ?? string.Empty;

            }
            catch (HttpRequestException ex)
            {
                // On any failure the panel is closed, so the user never sees a half-loaded form.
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
                // The panel spinner is cleared in finally, so a failure cannot leave it spinning.
                ShowPanelSpinner = false;
            }
        }

        /// <summary>
        /// status false means the dialog was dismissed, so the panel closes and nothing is saved. A
        /// validation error returns early while the finally still closes the panel; a save the
        /// API rejects keeps it open with the user's input.
        /// </summary>
        private async Task HandlePanelSubmitAsync(bool status)
        {
            if (!status)
            {
                ShowPanel = false;
                return;
            }

            // Only a response the API rejects sets this flag. The finally uses it to decide
            // whether the panel stays open.
            bool keepPanelOpen = false;
            try
            {
                // The result is stored in ErrorMessage, but only its first entry is shown as a
                // toast.
                ErrorMessage = ValidateSubject();
                if (ErrorMessage.Any())
                {
                    ToastService.ShowError(ErrorMessage.FirstOrDefault());
                    return;
                }

                // Disabling the button and changing its text make the save visible and prevent a
                // second click during the request.
                DisablePrimaryButton = true;
                PrimaryButtonText = Subject.SubjectId > 0 ? "Updating..." : "Adding...";
                // The subject is assigned to the currently selected level at save time, whatever
                // level it had when it was loaded.
                Subject.LevelId = LevelId;
                // The name is stored trimmed. Validation ran on the untrimmed value before this
                // line.
                Subject.SubjectName = Subject?.SubjectName?.Trim();

                // The same Subject object that the text boxes are bound to is sent.
                var response = await SubjectService.SubmitSubjectAsync(Subject).ConfigureAwait(false);
                // On rejection, the button state is restored and the panel stays open, so the user
                // can correct the input and try again.
                if (!response.IsSuccess)
                {
                    keepPanelOpen = true;
                    DisablePrimaryButton = false;
                    PrimaryButtonText = Subject.SubjectId > 0 ? "Update" : "Add";
                    ToastService.ShowError(response.Message);
                    return;
                }

                // Reloading before the success toast means the grid shows the saved row.
                await RefreshSubjectsAsync().ConfigureAwait(false);
                ToastService.ShowSuccess(Subject.SubjectId > 0
                    ? "Subject updated successfully"
                    : "Subject added successfully");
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
                // Every path except a rejected save closes the panel: success, validation failure
                // and exceptions.
                ShowPanel = keepPanelOpen;
            }
        }

        /// <summary>
        /// Returns true only when both the trimmed code and the trimmed name equal their baselines.
        /// Example: opening "7 / Physics" and typing " Physics " still disables Update, while
        /// changing the code to "8" enables it.
        /// </summary>
        private bool DisablePrimaryBtn()
        {
            return string.Equals(ExistingSubjectCode?.Trim(), Subject?.SCode?.Trim(), StringComparison.CurrentCulture) &&
                   string.Equals(ExistingSubjectName?.Trim(), Subject?.SubjectName?.Trim(),
                       StringComparison.CurrentCulture);
        }

        /// <summary>
        /// Stores the chosen level before reloading, because RefreshSubjectsAsync reads LevelId.
        /// </summary>
        private async Task OnLevelChangedAsync(short levelId)
        {
            LevelId = levelId;
            await RefreshSubjectsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Produces one more than the largest code in the loaded list. With no subjects loaded, it
        /// returns "1".
        /// </summary>
        private string GenerateSubjectCode()
        {
            // Codes are compared as integers. For codes "3", "10" and "9" the maximum is 10, not
            // "9", so the result is "11". A code that is not a number makes Convert.ToInt32 throw,
            // and ShowSubjectPanelAsync reports that as a toast.
            var max = Subjects?.Any() == true ? Subjects.Max(x => Convert.ToInt32(x.SCode)) : 0;
            return (max + 1).ToString();
        }

        /// <summary>
        /// Collects every rule that fails, rather than stopping at the first one. The order below
        /// decides which message the caller shows.
        /// </summary>
        private List<string> ValidateSubject()
        {
            var errorMessages = new List<string>();
            if (string.IsNullOrWhiteSpace(Subject.SubjectName))
                errorMessages.Add("Subject name is required");
            if (string.IsNullOrWhiteSpace(Subject.SCode))
                errorMessages.Add("Subject code is required");
            // The row with the same SubjectId is skipped, so an edited subject is not reported as
            // a duplicate of itself. Codes match without regard to case, using the current
            // culture.
            if (Subjects.Where(x => x.SubjectId != Subject.SubjectId).Any(x =>
                    string.Equals(x.SCode, Subject.SCode, StringComparison.CurrentCultureIgnoreCase)))
                errorMessages.Add("Subject code already exist");
            // Names match the same way. Only subjects of the loaded level are checked.
            if (Subjects.Where(x => x.SubjectId != Subject.SubjectId).Any(x =>
                    string.Equals(x.SubjectName, Subject.SubjectName, StringComparison.CurrentCultureIgnoreCase)))
                errorMessages.Add("Subject name already exist");
            return errorMessages;
        }

        /// <summary>
        /// A new DtoForSubject makes ShowSubjectPanelAsync take the add path.
        /// </summary>
        private async Task OnAddBtnClickedAsync()
        {
            await ShowSubjectPanelAsync(new DtoForSubject()).ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the confirmation dialog with its button reset. No request is sent until the dialog
        /// reports confirmation.
        /// </summary>
        private void OnToNextYearBtnClicked()
        {
            ShowMoveToNextYearConfirmation = true;
            DisableMoveToNextYearConfirmationPrimaryBtn = false;
            MoveToNextYearConfirmationPrimaryText = "Yes";
        }

        /// <summary>
        /// Null Subjects gives !null, which is null, so ?? false makes the button enabled. An empty
        /// list gives true, and a non-empty list gives false.
        /// </summary>
        private bool DisableMoveToNextYearBtn()
        {
            return !Subjects?.Any() ?? false;
        }

        /// <summary>
        /// A false status closes the dialog without sending anything. Otherwise the current year's
        /// subjects are moved to the following year for this office.
        /// </summary>
        private async Task SubmitMoveToNextYearConfirmationAsync(bool status)
        {
            if (!status)
            {
                ShowMoveToNextYearConfirmation = false;
                return;
            }

            try
            {
                // Disabling the Yes button stops repeat submissions while the request runs.
                DisableMoveToNextYearConfirmationPrimaryBtn = true;
                MoveToNextYearConfirmationPrimaryText = "Processing...";

                // Example: when ScomsConfig.UserYear is 5, FromYear is 5 and ToYear is 6. The sum
                // is cast back to short. TenantId is null if no organisation info was stored.
                var request = new DtoForMoveRecords
                {
                    TenantId = AuthResponse?.OrgnId.ToString(),
                    FromYear = ScomsConfig.UserYear,
                    ToYear = (short)(ScomsConfig.UserYear + 1),
                    OfficeId = ScomsConfig.OfficeId
                };

                // The office comes from ScomsConfig rather than from the officeDetails entry read
                // during initialization.
                var response = await SubjectService.MoveSubjectsToNextYearAsync(request).ConfigureAwait(false);
                // On rejection, the dialog stays open and the error is shown. The finally still
                // resets the button.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                // The dialog closes only after success. The reload then shows the subjects for the
                // current LevelId.
                ToastService.ShowSuccess("Subjects moved to next year successfully");
                ShowMoveToNextYearConfirmation = false;
                await RefreshSubjectsAsync().ConfigureAwait(false);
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
                // Resetting the button in finally re-enables it after success, rejection or an
                // exception alike.
                DisableMoveToNextYearConfirmationPrimaryBtn = false;
                MoveToNextYearConfirmationPrimaryText = "Yes";
            }
        }

        /// <summary>
        /// The render tree is written by hand. Each sequence number is a fixed constant for its
        /// position, and Blazor's diffing depends on that, so a new node needs a number not used
        /// elsewhere in the same builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While loading, the spinner replaces the whole card and grid. The two dialogs below
            // are built in either state.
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
                builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-flex gap-1");
                // The fixed buttons call RefreshSubjectsAsync and OnAddBtnClickedAsync directly.
                // The else branch builds one button per sub-menu action instead.
                if (ShowStaticActions)
                {
                    builder.OpenComponent<ScomsButton>(10);
                    builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(12, "Title", "Refresh Subjects");
                    builder.AddComponentParameter(13, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, RefreshSubjectsAsync));
                    builder.AddAttribute(14, "ChildContent",
                        (RenderFragment)(content => content.AddMarkupContent(15, "<i class=\"fa fa-refresh\"></i>")));
                    builder.CloseComponent();
                    builder.AddMarkupContent(16, "\n                        ");
                    builder.OpenComponent<ScomsButton>(17);
                    builder.AddComponentParameter(18, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(19, "Title", "Add Subject");
                    builder.AddComponentParameter(20, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, OnAddBtnClickedAsync));
                    builder.AddAttribute(21, "ChildContent",
                        (RenderFragment)(content => content.AddMarkupContent(22, "<i class=\"fa fa-plus\"></i>")));
                    builder.CloseComponent();
                }
                else
                {
                    // When no sub-menu is found, an empty list is used, so no action buttons are
                    // rendered.
                    foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                    {
                        builder.OpenComponent<ScomsButton>(23);
                        builder.AddComponentParameter(24, "Title", action.Title);
                        builder.AddComponentParameter(25, "TooltipPosition", TooltipPosition.Bottom);
                        builder.AddComponentParameter(26, "ButtonClass", action.ButtonClass);
                        // The click handler is given this component and the action's Function
                        // value. Each lambda captures its own loop variable.
                        builder.AddComponentParameter(27, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this,
                                (Action)(() => ActionService.HandleActionClick(this, action?.Function))));
                        // Whether each button is enabled is decided at render time from this
                        // component and the action's Method value.
                        builder.AddComponentParameter(28, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                        builder.AddAttribute(29, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenElement(30, "i");
                            content.AddAttribute(31, "class", action?.Icon);
                            content.CloseElement();
                        }));
                        builder.CloseComponent();
                    }
                }

                builder.CloseElement();
                // An empty auto-margin div pushes the level and search controls to the far side of
                // the header.
                builder.AddMarkupContent(32, "\n                <div class=\"mx-auto\"></div>\n                ");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "d-flex gap-1");
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "flex-grow-1 flex-md-grow-0");
                // Binds LevelId one way. A selection runs OnLevelChangedAsync, which updates
                // LevelId and reloads the list.
                builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(37);
                builder.AddComponentParameter(38, "EnableFilter", true);
                builder.AddComponentParameter(39, "DataSource", (IEnumerable<DtoForLevels>)Levels);
                builder.AddComponentParameter(40, "SelectedValue", LevelId);
                builder.AddComponentParameter(41, "SelectedValueChanged",
                    EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
                builder.AddComponentParameter(42, "GetItemText", (Func<DtoForLevels, string>)(item => item.LevelName));
                builder.AddComponentParameter(43, "GetItemValue", (Func<DtoForLevels, short>)(item => item.LevelId));
                builder.AddComponentParameter(44, "Placeholder", "Levels");
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(45, "\n                    ");
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(48);
                builder.AddComponentParameter(49, "Placeholder", "Search");
                // Each input event sends the text to SubjectsSearch.
                builder.AddComponentParameter(50, "OnInput", EventCallback.Factory.Create<string>(this, SubjectsSearch));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // The grid's columns come from the GridColumns child content. The code and name
                // columns name fields of DtoForSubject.
                builder.OpenComponent<ScomsGridView<DtoForSubject>>(51);
                builder.AddComponentParameter(52, "DataSource", (IEnumerable<DtoForSubject>)Subjects);
                // PageSize.Value depends on initialization having filled PageSize.
                builder.AddComponentParameter(53, "PageSize", PageSize.Value);
                builder.AddComponentParameter(54, "EnablePagination", true);
                builder.AddComponentParameter(55, "EnableSorting", true);
                builder.AddAttribute(56, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridColumns>(57);
                    grid.AddAttribute(58, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(59);
                        columns.AddComponentParameter(60, "Field", "SCode");
                        columns.AddComponentParameter(61, "Heading", "Subject Code");
                        columns.CloseComponent();
                        columns.AddMarkupContent(62, "\n            ");
                        columns.OpenComponent<GridColumn>(63);
                        columns.AddComponentParameter(64, "Field", "SubjectName");
                        columns.AddComponentParameter(65, "Heading", "Subject");
                        columns.CloseComponent();
                        columns.AddMarkupContent(66, "\n            ");
                        columns.OpenComponent<GridColumn>(67);
                        columns.AddComponentParameter(68, "Heading", "Action");
                        // The row object arrives as object and is cast back to DtoForSubject. The
                        // edit button then passes that row to ShowSubjectPanelAsync.
                        columns.AddAttribute(69, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var subject = context as DtoForSubject;
                            // The edit button appears when the sub-menu grants Edit or when static
                            // actions are on. Otherwise the cell is left empty.
                            var canEdit = SubMenu?.OperationPermissions?.Contains(PermissionType.Edit) == true;
                            if (canEdit || ShowStaticActions)
                            {
                                cell.OpenComponent<ScomsButton>(70);
                                cell.AddComponentParameter(71, "ButtonClass", "p-0 m-0 border-0 brand-color");
                                cell.AddComponentParameter(72, "OnClick",
                                    EventCallback.Factory.Create<MouseEventArgs>(this,
                                        (Func<Task>)(() => ShowSubjectPanelAsync(subject))));
                                cell.AddAttribute(73, "ChildContent",
                                    (RenderFragment)(icon => icon.AddMarkupContent(74, "<i class=\"fa fa-edit\"></i>")));
                                cell.CloseComponent();
                            }
                        }));
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Stores the rendered grid instance so SubjectsSearch can call Search on it.
                builder.AddComponentReferenceCapture(75, value => SubjectGrid = (ScomsGridView<DtoForSubject>)value);
                builder.CloseComponent();
            }

            // The add/edit panel is always part of the tree. ShowPanel decides whether it is
            // visible.
            builder.OpenComponent<ScomsDialog>(76);
            builder.AddComponentParameter(77, "ShowAsPanel", true);
            builder.AddComponentParameter(78, "Width", "300px");
            builder.AddComponentParameter(79, "PrimaryButtonText", PrimaryButtonText);
            // The primary button is disabled when a save is running, when the code or name is
            // blank, or when nothing differs from the baseline.
            builder.AddComponentParameter(80, "DisablePrimaryButton",
                DisablePrimaryButton || string.IsNullOrWhiteSpace(Subject?.SCode) ||
                string.IsNullOrWhiteSpace(Subject?.SubjectName) || DisablePrimaryBtn());
            // Both the primary button and dismissal arrive here as a bool, and
            // HandlePanelSubmitAsync uses it to tell them apart.
            builder.AddComponentParameter(81, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
            builder.AddComponentParameter(82, "ShowDialog", ShowPanel);
            builder.AddAttribute(83, "Title", (RenderFragment)(title => title.AddContent(84, PanelTitle)));
            builder.AddAttribute(85, "ChildContent", (RenderFragment)(panel =>
            {
                if (ShowPanelSpinner)
                {
                    panel.OpenComponent<ScomsSpinner>(86);
                    panel.CloseComponent();
                }
                else
                {
                    panel.OpenComponent<ScomsTextBox>(87);
                    panel.AddComponentParameter(88, "Label", "Subject Code");
                    panel.AddComponentParameter(89, "FloatingLabel", true);
                    panel.AddComponentParameter(90, "Placeholder", "Subject Code");
                    panel.AddComponentParameter(91, "EnableRequiredSymbol", true);
                    // The code text box writes straight into Subject.SCode through ValueChanged.
                    // These edits feed the DisablePrimaryBtn comparison on the next render.
                    panel.AddComponentParameter(92, "Value", Subject.SCode);
                    panel.AddComponentParameter(93, "ValueChanged",
                        EventCallback.Factory.Create<string>(this, (Action<string>)(value => Subject.SCode = value)));
                    panel.CloseComponent();
                    panel.OpenElement(94, "div");
                    panel.AddAttribute(95, "class", "mt-2");
                    panel.OpenComponent<ScomsTextBox>(96);
                    panel.AddComponentParameter(97, "FloatingLabel", true);
                    // The name box is limited to letters by the text box's AlphabetsOnly option.
                    panel.AddComponentParameter(98, "AlphabetsOnly", true);
                    panel.AddComponentParameter(99, "Label", "Subject");
                    panel.AddComponentParameter(100, "Placeholder", "Subject");
                    panel.AddComponentParameter(101, "EnableRequiredSymbol", true);
                    panel.AddComponentParameter(102, "Value", Subject.SubjectName);
                    panel.AddComponentParameter(103, "ValueChanged",
                        EventCallback.Factory.Create<string>(this, (Action<string>)(value => Subject.SubjectName = value)));
                    panel.CloseComponent();
                    panel.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(104, "\n\n");

            // The year-move confirmation is shown while ShowMoveToNextYearConfirmation is true,
            // and its answer goes to SubmitMoveToNextYearConfirmationAsync.
            builder.OpenComponent<ScomsDialog>(105);
            builder.AddComponentParameter(106, "OnClose",
                EventCallback.Factory.Create<bool>(this, SubmitMoveToNextYearConfirmationAsync));
            builder.AddComponentParameter(107, "DisablePrimaryButton", DisableMoveToNextYearConfirmationPrimaryBtn);
            builder.AddComponentParameter(108, "PrimaryButtonText", MoveToNextYearConfirmationPrimaryText);
            builder.AddComponentParameter(109, "ShowDialog", ShowMoveToNextYearConfirmation);
            builder.AddAttribute(110, "Title", (RenderFragment)(title => title.AddContent(111, "Confirmation")));
            builder.AddAttribute(112, "ChildContent", (RenderFragment)(message =>
            {
                message.OpenElement(113, "p");
                message.AddAttribute(114, "class", "text-black");
                message.AddContent(115, "Do you want to move class subjects from year ");
                message.OpenElement(116, "strong");
                // The current year and the next one are looked up in Years by AyearId, matching
                // UserYear and UserYear + 1 from the request.
                message.AddContent(117, Years.FirstOrDefault(x => x.AyearId == ScomsConfig.UserYear).SYear);
                message.CloseElement();
                message.AddContent(118, " to ");
                message.OpenElement(119, "strong");
                message.AddContent(120, Years.FirstOrDefault(x => x.AyearId == ScomsConfig.UserYear + 1).SYear);
                message.CloseElement();
                message.AddContent(121, "?");
                message.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
