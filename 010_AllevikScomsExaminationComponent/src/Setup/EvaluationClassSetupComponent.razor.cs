/*
 * Lets a user pick a level, class and exam type, loads the evaluation entries for that combination
 * into an editable grid, and sends the edited entries back through the evaluation service.
 * Initialization reads organisation and office details from browser local storage and loads the
 * levels for the office type. It then cascades: choosing a level reloads classes and active exam
 * types and selects the first of each, and choosing a class or exam type reloads the grid through
 * RefreshEvaluationsAsync. Grid edits are written straight into the DTOs held in Evaluations, so
 * they exist only in memory until the confirmation dialog is accepted. The render tree is built by
 * hand, and ShowSpinner swaps the card and grid for a spinner while a load runs.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.Examinations;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Examination.Components.Setup
{
    public class EvaluationClassSetupComponent : ComponentBase
    {
        [Inject]
        public ILevelsClient LevelsClient { get; set; }
        [Inject]
        public IStudentClassClient ClassClient { get; set; }
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }
        [Inject]
        public CYRODEX.Client.Interface.Examination.IExamTypeService ExamTypeService { get; set; }
        [Inject]
        public IJSRuntime JsRuntime { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }
        [Inject]
        public CYRODEX.Client.Interface.Examination.IEvaluationSubjectService EvaluationClient { get; set; }
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }
        [Parameter]
        public string TenantId { get; set; }
        [Parameter]
        public bool ShowStaticActions { get; set; }
        /// <summary>
        /// Rows bound to the grid. The list starts empty and is replaced as a whole by each
        /// successful refresh, so grid edits not yet submitted are dropped when filters change or
        /// the list reloads.
        /// </summary>
        public List<CYRODEX.Shared.Scoms.Examinations.DtoForEvaluationSubjectClassEntry>? Evaluations { get; set; } = [];
        /// <summary>
        /// Set by the component reference capture in RenderEvaluationGrid on each render. The
        /// search box calls it, so it stays null until the grid has rendered once.
        /// </summary>
        public ScomsGridView<CYRODEX.Shared.Scoms.Examinations.DtoForEvaluationSubjectClassEntry>? EvaluationGridView { get; set; }
        public DtoForSubMenus? SubMenu { get; set; }

        [Parameter]
        public string MaxHeight { get; set; } = "65vh";
        /// <summary>
        /// ShowSubmitConfirmationDialog controls whether the dialog is visible. The two fields
        /// below let EvaluationSubmitAsync show "Saving..." and block a second click while a submit
        /// is running.
        /// </summary>
        public bool ShowSubmitConfirmationDialog { get; set; }
        public bool DisableSubmitConfirmationDialogPrimaryBtn { get; set; } = default;
        public string SubmitConfirmationDialogPrimaryBtnText { get; set; }
        public DtoForOfficeDetail? OfficeDetail { get; set; }
        /// <summary>
        /// While true, BuildRenderTree replaces the filters and grid with a spinner. Each loading
        /// method sets it and clears it in a finally block.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;
        public List<DtoForStudentClasses>? Classes { get; set; }
        public List<DtoForExamType>? ExamTypes { get; set; }
        public List<DtoForLevels>? Levels { get; set; }
        /// <summary>
        /// Current filter selections. ClassId falls back to 0 when the selected level has no
        /// classes, and the evaluation request is still sent with that value.
        /// </summary>
        public short LevelId { get; set; }
        public short ClassId { get; set; }
        public short ExamTypeId { get; set; }
        public DtosForOrgnAuthResponse? AuthResponse { get; set; }
        /// <summary>
        /// Loads in a fixed order: office details must be read before levels can be requested by
        /// the office TypeId, and the first level then drives the class, exam type and evaluation
        /// loads. A missing officeDetails entry or an empty level list raises an exception, which
        /// the general catch turns into an error toast, and the classes and grid are not loaded.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // The sub-menu is looked up with ApplicationUrl and MenuUrl, each prefixed by a
                // slash, plus SubMenuId. Its Actions supply the buttons in RenderMenuActions.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                Levels = await LevelsClient.GetLevelByTypeAsync((short)OfficeDetail.TypeId).ConfigureAwait(false);
                // The nullable .Value throws when Levels is null or empty, so the cascade only
                // runs when at least one level exists.
                await OnLevelChangedAsync((Levels?.FirstOrDefault()?.LevelId).Value).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {

                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // OnLevelChangedAsync has already cleared the spinner in its own finally block.
                // This covers the paths that fail before reaching it.
                ShowSpinner = false;
            }


        }
        /// <summary>
        /// Resets the class and exam-type filters for a new level. The class becomes the first
        /// class of the level, or 0 if there is none, and the first active exam type is chosen,
        /// which in turn reloads the evaluations.
        /// </summary>
        private async Task OnLevelChangedAsync(short levelId)
        {
            try
            {
                ShowSpinner = true;
                LevelId = levelId;
                Classes = await ClassClient.GetClassesAsync(LevelId).ConfigureAwait(false);
                ClassId = Classes.FirstOrDefault()?.ClassId ?? 0;
                // Exam types are fetched in full on every level change and narrowed to the active
                // ones, which are what the exam-type dropdown lists.
                ExamTypes = await ExamTypeService.GetAllExamTypesAsync().ConfigureAwait(false);
                ExamTypes = ExamTypes.Where(x => x.IsActive).ToList();
                // If no exam type is active, .Value throws and the general catch shows the
                // message. ExamTypeId and Evaluations then keep their previous values.
                await OnExamTypeChangedAsync((short)(ExamTypes?.FirstOrDefault()?.ExamTypeId).Value).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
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
        /// <summary>
        /// A class change only reloads the evaluations. Exceptions are already caught inside
        /// RefreshEvaluationsAsync, so this method has no handler of its own.
        /// </summary>
        private async Task OnClassChangedAsync(short classId)
        {
            ClassId = classId;
            await RefreshEvaluationsAsync().ConfigureAwait(false);
        }
        private async Task OnExamTypeChangedAsync(short examTypeId)
        {
            try
            {
                ExamTypeId = examTypeId;
                await RefreshEvaluationsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {

                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }
        /// <summary>
        /// Fetches the entries for the current exam type and class, plus the office and year from
        /// ScomsConfig. On failure an error toast is shown and Evaluations is left unchanged.
        /// </summary>
        private async Task RefreshEvaluationsAsync()
        {

            try
            {
                ShowSpinner = true;
                Evaluations = await EvaluationClient.GetEvaluationSubjectClassAsync(ExamTypeId, ClassId, ScomsConfig.OfficeId, ScomsConfig.UserYear).ConfigureAwait(false);

            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
                // The awaits above use ConfigureAwait(false), so this can run outside the
                // renderer's synchronization context. InvokeAsync queues StateHasChanged back onto
                // that context.
                InvokeAsync(StateHasChanged);
            }


        }
        /// <summary>
        /// Only opens the dialog and resets its primary button. The save itself happens in
        /// EvaluationSubmitAsync when the dialog reports its result.
        /// </summary>
        private void OnEvaluationSubmit()
        {
            ShowSubmitConfirmationDialog = true;
            SubmitConfirmationDialogPrimaryBtnText = "Yes";
            DisableSubmitConfirmationDialogPrimaryBtn = false;
        }
        /// <summary>
        /// Returns true only for an empty list. For an empty list, Any() gives false, which is
        /// negated to true. For a null list, the whole expression is null and ?? turns it into
        /// false. A non-empty list gives false.
        /// </summary>
        private bool DisableSubmitBtn()
        {
            return !Evaluations?.Any() ?? false;
        }
        /// <summary>
        /// Receives the dialog's close result. False just hides the dialog. True stamps the
        /// configured office and year on every row and submits the whole list; on success it closes
        /// the dialog, shows a toast and reloads the rows from the server.
        /// </summary>
        private async Task EvaluationSubmitAsync(bool status)
        {
            if (!status)
            {
                ShowSubmitConfirmationDialog = false;
                return;
            }
            try
            {
                DisableSubmitConfirmationDialogPrimaryBtn = true;
                SubmitConfirmationDialogPrimaryBtnText = "Saving...";
                // Every row is sent whether or not it was edited, and each carries the current
                // office and year.
                Evaluations.ForEach(x => { x.OfficeId = ScomsConfig.OfficeId; x.YearId = ScomsConfig.UserYear; });
                var response = await EvaluationClient.SubmitEvaluationClassSubjectAsync(Evaluations!).ConfigureAwait(false);
                // A non-success response closes the dialog and shows the server's message. The
                // grid keeps the edits that were not saved.
                if (!response.IsSuccess)
                {
                    ShowSubmitConfirmationDialog = false;
                    ToastService.ShowError(response.Message);
                    return;
                }
                ShowSubmitConfirmationDialog = false;
                ToastService.ShowSuccess("Evaluation entries submitted successfully");
                await RefreshEvaluationsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {

                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on every path after a true result. If the call throws, the dialog stays
                // open with its button enabled again and labelled "Yes", ready for a retry or a
                // cancel.
                SubmitConfirmationDialogPrimaryBtnText = "Yes";
                DisableSubmitConfirmationDialogPrimaryBtn = false;
            }
        }

        /// <summary>
        /// Sequence numbers are fixed constants per source position, and Blazor's diff relies on
        /// them staying stable, so new content needs its own unused numbers. The confirmation
        /// dialog is emitted after both branches, so it stays in the tree while the spinner shows.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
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
                builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-end");

                // ShowStaticActions selects fixed save and reload buttons. Otherwise the buttons
                // come from the sub-menu's configured actions.
                if (ShowStaticActions)
                {
                    RenderStaticActions(builder);
                }
                else
                {
                    RenderMenuActions(builder);
                }

                RenderFilters(builder);

                builder.AddMarkupContent(63, "<div class=\"mx-auto\"></div>");
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(66);
                builder.AddComponentParameter(67, "Placeholder", "Search");
                // Search text is passed to the captured grid reference. This box is rendered only
                // in the same branch as the grid, so the grid has been captured by the time a user
                // types.
                builder.AddComponentParameter(68, "OnInput", EventCallback.Factory.Create<string>(this, new Action<string>(text => EvaluationGridView.Search(text))));
                builder.CloseComponent();
                builder.CloseElement();

                // These close the flex row, the card header and the card, in that order. The grid
                // below is therefore rendered as a sibling after the card, not inside it.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                RenderEvaluationGrid(builder);
            }

            RenderSubmitDialog(builder);
        }

        /// <summary>
        /// The first button opens the confirmation dialog. The second reloads evaluations for the
        /// current filters, which replaces the rows and drops grid edits that were not submitted.
        /// </summary>
        private void RenderStaticActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScomsButton>(8);
            builder.AddComponentParameter(9, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(10, "Title", "Submit Class Evaluations");
            builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEvaluationSubmit));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(13, "<i class=\"fa fa-floppy-disk\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(15);
            builder.AddComponentParameter(16, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(17, "Title", "Add Class Period");
            builder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshEvaluationsAsync));
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(20, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();
        }

        private void RenderMenuActions(RenderTreeBuilder builder)
        {
            // A null sub-menu renders no buttons. Each iteration reuses the same sequence numbers,
            // which Blazor's diff accepts for repeated loop content.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(21);
                builder.AddComponentParameter(22, "Title", action.Title);
                builder.AddComponentParameter(23, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(24, "ButtonClass", action.ButtonClass);
                // Both the click handler and the disabled state are delegated to ActionService,
                // which receives this component and the action's Function or Method string.
                builder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(26, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(27, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(28, "i");
                    content.AddAttribute(29, "class", action?.Icon);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Picking a level triggers the full cascade in OnLevelChangedAsync, while picking a class
        /// or exam type only reloads the grid. Each SelectedValue is the current short id, so the
        /// dropdowns show the first-item defaults chosen during the cascade.
        /// </summary>
        private void RenderFilters(RenderTreeBuilder builder)
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "d-flex gap-1");

            builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(32);
            builder.AddComponentParameter(33, "EnableFilter", true);
            builder.AddComponentParameter(34, "Label", "Level");
            builder.AddComponentParameter(35, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
            builder.AddComponentParameter(36, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
            builder.AddComponentParameter(37, "SelectedValue", LevelId);
            builder.AddComponentParameter(38, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
            builder.AddComponentParameter(39, "Placeholder", "Level");
            builder.AddComponentParameter(40, "DataSource", (IEnumerable<DtoForLevels>?)Levels);
            builder.CloseComponent();

            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(42);
            builder.AddComponentParameter(43, "EnableFilter", true);
            builder.AddComponentParameter(44, "DataSource", (IEnumerable<DtoForStudentClasses>?)Classes);
            builder.AddComponentParameter(45, "Label", "Class");
            builder.AddComponentParameter(46, "SelectedValue", ClassId);
            builder.AddComponentParameter(47, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
            builder.AddComponentParameter(48, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
            builder.AddComponentParameter(49, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
            builder.AddComponentParameter(50, "Placeholder", "Class");
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "d-flex gap-1");

            builder.OpenComponent<ScomsDropdownList<short, DtoForExamType>>(54);
            builder.AddComponentParameter(55, "EnableFilter", true);
            builder.AddComponentParameter(56, "Label", "Exam Type");
            // ExamTypeId is cast to short to match the dropdown's value type and the ExamTypeId
            // field.
            builder.AddComponentParameter(57, "GetItemValue", new Func<DtoForExamType, short>(item => (short)item.ExamTypeId));
            builder.AddComponentParameter(58, "GetItemText", new Func<DtoForExamType, string>(item => item.ExamType));
            builder.AddComponentParameter(59, "SelectedValue", ExamTypeId);
            builder.AddComponentParameter(60, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnExamTypeChangedAsync));
            builder.AddComponentParameter(61, "Placeholder", "Exam Types");
            builder.AddComponentParameter(62, "DataSource", ExamTypes?.Where(x => x.IsActive));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// The Full Marks and Active cells edit the row objects in place through their ValueChanged
        /// and CheckedChanged callbacks, so Evaluations already holds the edits when a submit runs.
        /// </summary>
        private void RenderEvaluationGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScomsGridView<DtoForEvaluationSubjectClassEntry>>(70);
            builder.AddComponentParameter(71, "DataSource", (IEnumerable<DtoForEvaluationSubjectClassEntry>?)Evaluations);
            builder.AddComponentParameter(72, "EnableSorting", true);
            builder.AddComponentParameter(73, "MaxHeight", MaxHeight);
            builder.AddAttribute(74, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<GridColumns>(75);
                grid.AddAttribute(76, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(77);
                    columns.AddComponentParameter(78, "Heading", "Evaluation");
                    columns.AddComponentParameter(79, "Field", "EvaluationName");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(81);
                    columns.AddComponentParameter(82, "Width", "150px");
                    columns.AddComponentParameter(83, "Heading", "Full Marks");
                    columns.AddComponentParameter(84, "Field", "FullMark");
                    columns.AddAttribute(85, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        // The template context arrives as object and is cast back to the row type
                        // to read and write FullMark.
                        var evaluation = context as DtoForEvaluationSubjectClassEntry;
                        cell.OpenComponent<ScomsNumericTextBox<decimal>>(86);
                        cell.AddComponentParameter(87, "Value", evaluation.FullMark);
                        cell.AddComponentParameter(88, "ValueChanged", EventCallback.Factory.Create<decimal>(this, new Action<decimal>(value => evaluation.FullMark = value)));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(90);
                    columns.AddComponentParameter(91, "Heading", "Active");
                    columns.AddComponentParameter(92, "Field", "FullMark");
                    columns.AddAttribute(93, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        var evaluation = context as DtoForEvaluationSubjectClassEntry;
                        cell.OpenComponent<ScomsCheckbox>(94);
                        cell.AddComponentParameter(95, "Checked", evaluation.IsActive);
                        cell.AddComponentParameter(96, "CheckedChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => evaluation.IsActive = value)));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            // The reference is reassigned on every render, so the search box always targets the
            // grid instance currently in the tree.
            builder.AddComponentReferenceCapture(97, value => EvaluationGridView = (ScomsGridView<DtoForEvaluationSubjectClassEntry>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// The dialog is always rendered and is shown or hidden through ShowDialog. Its OnClose
        /// bool goes to EvaluationSubmitAsync, where true means confirm.
        /// </summary>
        private void RenderSubmitDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScomsDialog>(98);
            builder.AddComponentParameter(99, "PrimaryButtonText", SubmitConfirmationDialogPrimaryBtnText);
            builder.AddComponentParameter(100, "DisablePrimaryButton", DisableSubmitConfirmationDialogPrimaryBtn);
            builder.AddComponentParameter(101, "OnClose", EventCallback.Factory.Create<bool>(this, EvaluationSubmitAsync));
            builder.AddComponentParameter(102, "ShowDialog", ShowSubmitConfirmationDialog);
            builder.AddAttribute(103, "Title", (RenderFragment)(title => title.AddContent(104, "Confirmation")));
            builder.AddAttribute(105, "ChildContent", (RenderFragment)(body =>
                body.AddMarkupContent(106, "<p>Are you sure you want to submit the evaluations entries?</p>")));
            builder.CloseComponent();
        }
    }

}
